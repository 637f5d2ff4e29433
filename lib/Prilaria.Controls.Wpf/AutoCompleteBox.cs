/*
 * A generic WPF user control combines a text box, a suggestion grid in a popup and a row of
 * removable entry boxes, so the user can pick items of type T or type free strings. Each text
 * change either waits on a DispatcherTimer and then runs AutoCompleteCommand, or, with
 * BeschleunigteSuche, filters the results it already holds in memory. Whoever handles the command
 * answers by setting ErgebnisQuelle, and that value flows through SuchRueckgabe and
 * AutoCompleteVorschlaege into the grid. Picked values go into Eintraege or StringEintraege, whose
 * CollectionChanged handlers build a pair of boxes, one inline and one in the popup stack. Private
 * flags keep the Text property and the inner text box in step without each echoing the other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Prilaria.Controls.Wpf
{
    using Controls = System.Windows.Controls;

    /// <summary>
    /// Most property-changed callbacks below write straight into ThisContent, so they depend on the
    /// constructor having created it before any of those properties changes.
    /// </summary>
    public class AutoCompleteBox<T> : Controls.UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty HeadersVisibilityProperty =
            DependencyProperty.Register("HeadersVisibility", typeof(Controls.DataGridHeadersVisibility),
                typeof(AutoCompleteBox<T>), new PropertyMetadata(OnHeadersVisibilityChanged));

        public static readonly DependencyProperty NutzeDropDownButtonProperty =
            DependencyProperty.Register("NutzeDropDownButton", typeof(bool), 
                typeof(AutoCompleteBox<T>), new PropertyMetadata(OnNutzeDropDownButtonChanged));


        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), 
                typeof(AutoCompleteBox<T>), new PropertyMetadata(OnTextPropertyChanged));

        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register("MaxLength", typeof(int),
                typeof(AutoCompleteBox<T>), new PropertyMetadata(OnMaxLengthPropertyChanged));

        public static readonly DependencyProperty AnzeigePropertyNameProperty =
            DependencyProperty.Register("AnzeigePropertyName", typeof(string),
                typeof(AutoCompleteBox<T>));

        public static readonly DependencyProperty SuchPropertyNameProperty =
            DependencyProperty.Register("SuchPropertyName", typeof(string),
                typeof(AutoCompleteBox<T>));


        public static readonly DependencyProperty StringEintraegeProperty =
            DependencyProperty.Register("StringEintraege", typeof(ObservableCollection<string>),
                typeof(AutoCompleteBox<T>), new PropertyMetadata(OnStringEintraegeChanged));

        public static readonly DependencyProperty NutzeStringsProperty =
            DependencyProperty.Register("NutzeStrings", typeof(bool),
                typeof(AutoCompleteBox<T>), new PropertyMetadata(OnNutzeStringChanged));

        public static readonly DependencyProperty DataGridColumnsProperty =
            DependencyProperty.Register("DataGridColumns", typeof(ObservableCollection<Controls.DataGridColumn>),
                typeof(AutoCompleteBox<T>), new PropertyMetadata(OnErgebnisSpaltenChanged));

        public static readonly DependencyProperty BeiVielenAdressenZusammenfassenProperty =
            DependencyProperty.Register("BeiVielenAdressenZusammenfassen", typeof(bool),
                typeof(AutoCompleteBox<T>), new PropertyMetadata(OnBeiVielenAdressenZusammenfassenChanged));


        /// <summary>
        /// Defaults to 0, which makes SucheNormal run the command at once on each qualifying text
        /// change. A positive value waits that many milliseconds through the DispatcherTimer, and a
        /// negative value requests nothing.
        /// </summary>
        public static readonly DependencyProperty WarteZeitProperty =
            DependencyProperty.Register("WarteZeit", typeof(int),
                typeof(AutoCompleteBox<T>), new PropertyMetadata(0));


        public static readonly DependencyProperty FehlerProperty =
            DependencyProperty.Register("Fehler", typeof(string),
                typeof(AutoCompleteBox<T>), new PropertyMetadata(OnFehlerChanged));


        /// <summary>
        /// Registered under the name "AutoCompleteCommand", which is the name XAML and bindings
        /// address; code reads and writes it through this field.
        /// </summary>
        public static readonly DependencyProperty SuchCommandProperty =
            DependencyProperty.Register("AutoCompleteCommand", typeof(ICommand),
                typeof(AutoCompleteBox<T>));

        public static readonly DependencyProperty AutoCompleteCommandParameterProperty =
            DependencyProperty.Register("AutoCompleteCommandParameter", typeof(object),
                typeof(AutoCompleteBox<T>));

        public static readonly DependencyProperty NutzeAutoCompleteProperty =
            DependencyProperty.Register("NutzeAutoComplete", typeof(bool),
                typeof(AutoCompleteBox<T>), new PropertyMetadata(OnNutzeAutoCompleteChanged));


        /// <summary>
        /// A value of 0 means no limit. Otherwise it caps the sum of Eintraege and StringEintraege,
        /// as counted by GesamtEintragAnzahl.
        /// </summary>
        public static readonly DependencyProperty MaxEintraegeProperty =
            DependencyProperty.Register("MaxEintraege", typeof(int),
                typeof(AutoCompleteBox<T>));

        public static readonly DependencyProperty BeschleunigteSucheProperty =
            DependencyProperty.Register("BeschleunigteSuche", typeof(bool),
                typeof(AutoCompleteBox<T>));

        public static readonly DependencyProperty ZeigeTimerVisualisierungProperty =
            DependencyProperty.Register("ZeigeTimerVisualisierung", typeof(bool),
                typeof(AutoCompleteBox<T>));

        public static readonly DependencyProperty ZeigeEintraegeProperty =
            DependencyProperty.Register("ZeigeEintraege", typeof(bool),
                typeof(AutoCompleteBox<T>));

        public static readonly DependencyProperty EintraegeProperty =
            DependencyProperty.Register("Eintraege", typeof(ObservableCollection<T>),
            typeof(AutoCompleteBox<T>), new PropertyMetadata(OnEintraegePropertyChanged));

        public static readonly DependencyProperty ErgebnisQuelleProperty =
            DependencyProperty.Register("ErgebnisQuelle", typeof(List<T>),
                typeof(AutoCompleteBox<T>), new PropertyMetadata(OnErgebnisQuelleChanged));

        /// <summary>
        /// Created on the first delayed search and reused after that; TextChanged stops it and
        /// Zeitablauf re-enables it, so it acts as a debounce.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Entry whose details the grid is showing; EintraegeCollectionViewSource_Filter lets
        /// through only items equal to it.
        /// </summary>
        private T _hoverItem;
        /// <summary>
        /// Request whose results the control currently holds. Accelerated search compares the typed
        /// text against its Text, and is skipped while it is still null.
        /// </summary>
        private SuchAnfrage _letzterSuchwert;
        /// <summary>
        /// Most recently sent request. It is copied into _letzterSuchwert only when ErgebnisQuelle
        /// arrives, so held results stay paired with the request that produced them.
        /// </summary>
        private SuchAnfrage _letzteSuchanfrage;
        /// <summary>
        /// Popup state saved when entry details are shown, so hiding the details can restore
        /// whatever the user had before.
        /// </summary>
        private bool _popWarOffen;
        /// <summary>
        /// True only while the CLR Text setter runs, which lets OnTextPropertyChanged tell internal
        /// writes from external ones.
        /// </summary>
        private bool _textVonInnenGesetzt;
        /// <summary>
        /// Set just before the callback writes into the text box, then consumed by the next
        /// TextChanged, so that write triggers neither a search nor an echo back into Text.
        /// </summary>
        private bool _textChangedDurchProperty;
        private IEnumerable<T> _autoCompleteVorschlaege;
        private IEnumerable<T> _suchRueckgabe;

        public event EventHandler<string> TextHatSichGeaendert;
        public event EventHandler<bool> DropDownIsClickChecked;

        public AutoCompleteBoxContent ThisContent { get; set; }


        /// <summary>
        /// Null collections count as zero. Example: two items in Eintraege and one string in
        /// StringEintraege give 3.
        /// </summary>
        public int GesamtEintragAnzahl { get { return (Eintraege?.Count ?? 0) + (StringEintraege?.Count ?? 0); } }

        public AutoCompleteBox()
        {            
            HorizontalAlignment = HorizontalAlignment.Stretch;
            MinHeight = 28;

            DataGridColumns = new ObservableCollection<Controls.DataGridColumn>();
            AutoCompleteVorschlaegeCollectionViewSource = new CollectionViewSource();
            EintraegeCollectionViewSource = new CollectionViewSource();

            // ThisContent must exist before HeadersVisibility is set just below. The callback only
            // pushes the value into the grid when ThisContent is non-null, and would otherwise
            // drop it.
            ThisContent = new AutoCompleteBoxContent();
            AddChild(ThisContent);
            HeadersVisibility = Controls.DataGridHeadersVisibility.Column;
            ThisContent.GridSelektiert += ThisContent_GridSelektiert;
            ThisContent.DropDownButton.Click += DropDownButton_Click;
            ThisContent.EingabeBox.PreviewKeyDown += BoxLoeschenAufTastendruck;
            // Clearing Fehler goes through OnFehlerChanged, which empties the message and closes
            // the error popup.
            ThisContent.SchliesseFehlerButton.Click += (sender, e) => {
                 Fehler = string.Empty;
            };

            // Subscribing here keeps the event non-null, so the direct invocations further down
            // need no null check. Both internal callers that pass true then call
            // ExecuteAutoCompleteCommand(true), which replaces this empty-text request with one
            // carrying the current input.
            DropDownIsClickChecked += (sender, e) => {
                 if (e)
                     _letzteSuchanfrage = new SuchAnfrage { Text = string.Empty, Typ = SuchAnfrageTyp.DropDown };
            };
        }

        #region AutoCompleteCommand
        public ICommand AutoCompleteCommand
        {
            get { return (ICommand)GetValue(SuchCommandProperty); }
            set { SetValue(SuchCommandProperty, value); }
        }

        public object AutoCompleteCommandParameter
        {
            get { return GetValue(AutoCompleteCommandParameterProperty); }
            set { SetValue(AutoCompleteCommandParameterProperty, value); }
        }
        #endregion

        #region HeadersVisibility
        
        public Controls.DataGridHeadersVisibility HeadersVisibility
        {
            get { return (Controls.DataGridHeadersVisibility)GetValue(HeadersVisibilityProperty); }
            set { SetValue(HeadersVisibilityProperty, value); }
        }

        private static void OnHeadersVisibilityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var autoBox = sender as AutoCompleteBox<T>;
            if (autoBox != null)
            {
                // The pattern match also filters out a null new value, so the grid keeps its
                // previous header setting in that case.
                if (e.NewValue is Controls.DataGridHeadersVisibility headers)
                {
                    if (autoBox.ThisContent != null)
                        autoBox.ThisContent.AutoCommpleteDataGrid.HeadersVisibility = headers;
                }  
            }
        }
        #endregion

        #region UsedButtons 
        public bool NutzeDropDownButton
        {
            get { return (bool)GetValue(NutzeDropDownButtonProperty); }
            set { SetValue(NutzeDropDownButtonProperty, value); }
        }

        private static void OnNutzeDropDownButtonChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var autoBox = sender as AutoCompleteBox<T>;
            if (autoBox != null && e.NewValue is bool nutzeDropDownButton)
            {
                if (nutzeDropDownButton)
                {
                    autoBox.ThisContent.DropDownButton.Visibility = Visibility.Visible;
                }
                else 
                {
                    autoBox.ThisContent.DropDownButton.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion

        #region Text
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                // Only code that goes through this wrapper raises the flag. Bindings and direct
                // SetValue calls bypass CLR wrappers, so their changes reach the callback with the
                // flag false and get copied into the text box.
                _textVonInnenGesetzt = true;

                SetValue(TextProperty, value);

                _textVonInnenGesetzt = false;
            }
        }

        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var autoBox = d as AutoCompleteBox<T>;

            if (autoBox != null)
            {
                // Internal writes come from EingabeBox_TextChanged, where the box already holds
                // the text, so copying it back is skipped.
                if (autoBox._textVonInnenGesetzt)
                    return;
                else
                {
                    // The flag must be set before the assignment, because setting the box's Text
                    // raises TextChanged synchronously.
                    autoBox._textChangedDurchProperty = true;
                    autoBox.ThisContent.EingabeBox.Text = autoBox.Text;
                }
            }
        }
        #endregion

        #region MaxLength
        
        /// <summary>
        /// Standardwert von 0 soll kein MaxLength ergeben
        /// </summary>
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        private static void OnMaxLengthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var autoBox = d as AutoCompleteBox<T>;

            // Null checks cover a MaxLength change that arrives while ThisContent or its text box
            // does not exist yet.
            if (autoBox != null && autoBox.ThisContent != null && autoBox.ThisContent.EingabeBox != null)
            {
                autoBox.ThisContent.EingabeBox.MaxLength = autoBox.MaxLength;
            }
        }
        #endregion


        #region String Autocomplete & Ergebnisse

        public string AnzeigePropertyName
        {
            get { return (string)GetValue(AnzeigePropertyNameProperty); }
            set { SetValue(AnzeigePropertyNameProperty, value); }
        }

        public string SuchPropertyName
        {
            get { return (string)GetValue(SuchPropertyNameProperty); }
            set { SetValue(SuchPropertyNameProperty, value); }
        }

        public ObservableCollection<string> StringEintraege
        {
            get { return (ObservableCollection<string>)GetValue(StringEintraegeProperty); }
            set { SetValue(StringEintraegeProperty, value); }
        }

        /// <summary>
        /// Only the new collection is subscribed. Strings it already holds get no boxes, because
        /// boxes are built from NewItems inside the handler.
        /// </summary>
        private static void OnStringEintraegeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var autoBox = sender as AutoCompleteBox<T>;
            if (autoBox != null)
            {
                if (e.NewValue is ObservableCollection<string> collection)
                {
                    collection.CollectionChanged += autoBox.StringEintraege_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// The count and limit hint are updated even when ZeigeEintraege is off; boxes are only
        /// built while it is on.
        /// </summary>
        private void StringEintraege_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnGesamtEintragAnzahlChanged();
            if (e.NewItems != null && ZeigeEintraege)
            {
                foreach (var item in e.NewItems)
                {
                    if (item is string eintrag)
                    {
                        if (eintrag == null)
                            return;
                        else
                        {
                            // Each string gets two boxes, one for the inline stack and one for the
                            // popup stack. Each removal action removes the string from the
                            // collection, which drops the first equal occurrence, and then removes
                            // only its own box.
                            var neuerEintrag = new EintragBox<string>(eintrag, null);
                            var neuerEintragFuerPopUp = new EintragBox<string>(eintrag, null);

                            neuerEintrag.Unloaded += ThisContent.NeuerEintrag_Unloaded;

                            neuerEintrag.EntfernenAction = () =>
                            {
                                StringEintraege.Remove(eintrag);
                                ThisContent.EintragStack.Children.Remove(neuerEintrag);
                                NachEintragEntfernen();
                            };
                            neuerEintragFuerPopUp.EntfernenAction = () =>
                            {
                                StringEintraege.Remove(eintrag);
                                ThisContent.EintragPopupStack.Children.Remove(neuerEintragFuerPopUp);
                                NachEintragEntfernen();
                            };

                            ThisContent.EintragStack.Children.Add(neuerEintrag);
                            ThisContent.EintragPopupStack.Children.Add(neuerEintragFuerPopUp);
                            // Clearing the input removes the text that has just become an entry.
                            // The TextChanged handler never starts SucheNormal for empty text.
                            ThisContent.EingabeBox.Text = string.Empty;

                            // In collapsed mode only the inline box is hidden, while its popup
                            // twin stays visible.
                            if (ThisContent.Collapsed)
                                neuerEintrag.Visibility = Visibility.Collapsed;

                            ThisContent.OnEintragStackChanged();
                            neuerEintrag.SizeChanged += ThisContent.NeuerEintrag_SizeChanged;
                        }
                    }
                }
            }
        }
        #endregion

        #region StringSuche für Eingabe direkt in TextBox

        public bool NutzeStrings
        {
            get { return (bool)GetValue(NutzeStringsProperty); }
            set { SetValue(NutzeStringsProperty, value); }
        }

        /// <summary>
        /// The handler is detached first, so switching the value on repeatedly never attaches
        /// ErstelleBoxAufEnter twice.
        /// </summary>
        private static void OnNutzeStringChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var autoBox = sender as AutoCompleteBox<T>;
            if (autoBox != null)
            {
                if (e.NewValue is bool nutzeStrings)
                {
                    autoBox.ThisContent.EingabeBox.PreviewKeyDown -= autoBox.ErstelleBoxAufEnter;
                    if (nutzeStrings)
                        autoBox.ThisContent.EingabeBox.PreviewKeyDown += autoBox.ErstelleBoxAufEnter;
                }             
            }
        }
        #endregion


        #region Results Columns
        
        public ObservableCollection<Controls.DataGridColumn> DataGridColumns
        {
            get { return (ObservableCollection<Controls.DataGridColumn>)GetValue(DataGridColumnsProperty); }
            set { SetValue(DataGridColumnsProperty, value); }
        }

        private static void OnErgebnisSpaltenChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var autoBox = sender as AutoCompleteBox<T>;

            if (autoBox != null)
            {
                if (e.NewValue is ObservableCollection<Controls.DataGridColumn> spaltenCollection)
                {
                    spaltenCollection.CollectionChanged += autoBox.NeueColumnList_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Mirrors list edits onto the grid's columns. A Clear arrives as a Reset with no OldItems,
        /// so columns already added to the grid remain in that case.
        /// </summary>
        private void NeueColumnList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Wenn alte Items entfernt wurden, dann entferne diese aus dem DataGrid
            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    var spalte = oldItem as Controls.DataGridColumn;

                    if (spalte != null)
                        ThisContent.AutoCommpleteDataGrid.Columns.Remove(spalte);
                }
            }

            // Wenn neue Items hinzukommen, dann füge diese zum DataGrid hinzu
            if (e.NewItems != null)
            {
                foreach (var neuesItem in e.NewItems)
                {
                    var spalte = neuesItem as Controls.DataGridColumn;

                    if (spalte != null)
                    {
                        ThisContent.AutoCommpleteDataGrid.Columns.Add(spalte);
                    }
                }
            }
        }
        #endregion

        #region ResultsAmount
        public bool BeiVielenAdressenZusammenfassen
        {
            get { return (bool)GetValue(BeiVielenAdressenZusammenfassenProperty); }
            set { SetValue(BeiVielenAdressenZusammenfassenProperty, value); }
        }

        private static void OnBeiVielenAdressenZusammenfassenChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var autoBox = sender as AutoCompleteBox<T>;
            if (autoBox != null)
            {
                // ThisContent.Zusammenfassen receives the value directly, and nothing else in this
                // class reads it.
                if (e.NewValue is bool zusammenfassen)
                {
                    autoBox.ThisContent.Zusammenfassen = zusammenfassen;
                }                   
            }
        }
        #endregion

        #region  QueryWaitTime

        public int WarteZeit
        {
            get { return (int)GetValue(WarteZeitProperty); }
            set { SetValue(WarteZeitProperty, value); }
        }
        #endregion  

        #region  Fehler

        public string Fehler
        {
            get { return (string)GetValue(FehlerProperty); }
            set { SetValue(FehlerProperty, value); }
        }

        /// <summary>
        /// A null value fails the string pattern and changes nothing. An empty string hides the
        /// popup, and any other text shows it.
        /// </summary>
        private static void OnFehlerChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var AutoBox = sender as AutoCompleteBox<T>;
            if (AutoBox != null)
            {
                if (e.NewValue is string fehlermeldung)
                {
                    if (!string.IsNullOrEmpty(fehlermeldung))
                    {
                        AutoBox.ThisContent.FehlerText.Text = fehlermeldung;
                        AutoBox.ThisContent.FehlermeldungPopUp.IsOpen = true;
                    }
                    else
                    {
                        AutoBox.ThisContent.FehlerText.Text = string.Empty;
                        AutoBox.ThisContent.FehlermeldungPopUp.IsOpen = false;
                    }
                }
            }
        }
        #endregion

        #region  AutoCompleteGeneration

        public bool NutzeAutoComplete
        {
            get { return (bool)GetValue(NutzeAutoCompleteProperty); }
            set { SetValue(NutzeAutoCompleteProperty, value); }
        }

        /// <summary>
        /// All three handlers are detached before being attached again, so each stays attached at
        /// most once. When the value is off, typing no longer searches and the arrow keys no longer
        /// move between the box and the grid.
        /// </summary>
        private static void OnNutzeAutoCompleteChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var autoBox = sender as AutoCompleteBox<T>;
            if (autoBox != null)
            {
                if (e.NewValue is bool nutzeAutoComplete)
                {
                    if (nutzeAutoComplete)
                    {
                        autoBox.ThisContent.EingabeBox.PreviewKeyDown -= autoBox.InDropDownWechselnAufTastendruck;
                        autoBox.ThisContent.EingabeBox.TextChanged -= autoBox.EingabeBox_TextChanged;
                        autoBox.ThisContent.AutoCommpleteDataGrid.PreviewKeyDown -= autoBox.InTextBoxWechselnAufTastendruck;

                        autoBox.ThisContent.EingabeBox.PreviewKeyDown += autoBox.InDropDownWechselnAufTastendruck;
                        autoBox.ThisContent.EingabeBox.TextChanged += autoBox.EingabeBox_TextChanged;
                        autoBox.ThisContent.AutoCommpleteDataGrid.PreviewKeyDown += autoBox.InTextBoxWechselnAufTastendruck;
                    }
                    else
                    {
                        autoBox.ThisContent.EingabeBox.PreviewKeyDown -= autoBox.InDropDownWechselnAufTastendruck;
                        autoBox.ThisContent.EingabeBox.TextChanged -= autoBox.EingabeBox_TextChanged;
                        autoBox.ThisContent.AutoCommpleteDataGrid.PreviewKeyDown -= autoBox.InTextBoxWechselnAufTastendruck;
                    }
                }               
            }
        }

        public int MaxEintraege
        {
            get { return (int)GetValue(MaxEintraegeProperty); }
            set { SetValue(MaxEintraegeProperty, value); }
        }

        public bool BeschleunigteSuche
        {
            get { return (bool)GetValue(BeschleunigteSucheProperty); }
            set { SetValue(BeschleunigteSucheProperty, value); }
        }

        public bool ZeigeTimerVisualisierung
        {
            get { return (bool)GetValue(ZeigeTimerVisualisierungProperty); }
            set { SetValue(ZeigeTimerVisualisierungProperty, value); }
        }

        #endregion



        #region Embedded Autocompletebox Entries

        public bool ZeigeEintraege
        {
            get { return (bool)GetValue(ZeigeEintraegeProperty); }
            set { SetValue(ZeigeEintraegeProperty, value); }
        }

        public CollectionViewSource EintraegeCollectionViewSource { get; set; }
        public ICollectionView EintraegeCollectionView { get; set; }

        /// <summary>
        /// PropertyChanged is raised as well as the dependency property change, for listeners of
        /// INotifyPropertyChanged. It is raised only when the value is set through this wrapper.
        /// </summary>
        public ObservableCollection<T> Eintraege
        {
            get { return (ObservableCollection<T>)GetValue(EintraegeProperty); }
            set
            {
                SetValue(EintraegeProperty, value);                
                OnPropertyChanged(nameof(Eintraege));
            }
        }

        /// <summary>
        /// The collection also backs EintraegeCollectionView, which the grid shows while entry
        /// details are displayed. Items already in the collection get no boxes, because boxes come
        /// only from later CollectionChanged events.
        /// </summary>
        private static void OnEintraegePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var autoBox = sender as AutoCompleteBox<T>;
            if (autoBox != null)
            {
                if (e.NewValue is ObservableCollection<T> collection)
                {
                    autoBox.EintraegeCollectionViewSource.Source = collection;
                    autoBox.EintraegeCollectionView = autoBox.EintraegeCollectionViewSource.View;
                    collection.CollectionChanged += autoBox.Eintraege_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Runs the same steps as StringEintraege_CollectionChanged, and also wires the detail
        /// events so that hovering an entry can show its row in the grid.
        /// </summary>
        private void Eintraege_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnGesamtEintragAnzahlChanged();
            if (e.NewItems != null && ZeigeEintraege)
            {
                foreach (object item in e.NewItems)
                {

                    if (item is T eintrag)
                    {
                        if (eintrag == null)
                            return;
                        else
                        {
                            // AnzeigePropertyName is read at the moment the item is added, so
                            // changing it later affects only boxes created afterwards.
                            var neuerEintrag = new EintragBox<T>(eintrag, AnzeigePropertyName);
                            neuerEintrag.ZeigeDetails += NeuerEintrag_ZeigeDetails;
                            neuerEintrag.ZeigeDetailsNichtMehr += NeuerEintrag_ZeigeDetailsNichtMehr;
                            // Only the inline box gets the Unloaded and SizeChanged handlers; its
                            // popup twin does not.
                            neuerEintrag.Unloaded += ThisContent.NeuerEintrag_Unloaded;
                            neuerEintrag.SizeChanged += ThisContent.NeuerEintrag_SizeChanged;

                            var neuerEintragFuerPopUp = new EintragBox<T>(eintrag, AnzeigePropertyName);
                            neuerEintragFuerPopUp.ZeigeDetails += NeuerEintrag_ZeigeDetails;
                            neuerEintragFuerPopUp.ZeigeDetailsNichtMehr += NeuerEintrag_ZeigeDetailsNichtMehr;

                            neuerEintrag.EntfernenAction = () =>
                                EintragEntfernen(eintrag, neuerEintrag, false);
                            neuerEintragFuerPopUp.EntfernenAction = () =>
                                EintragEntfernen(eintrag, neuerEintragFuerPopUp, true);

                            if (ThisContent.Collapsed)
                                neuerEintrag.Visibility = Visibility.Collapsed;

                            ThisContent.EintragStack.Children.Add(neuerEintrag);
                            ThisContent.EintragPopupStack.Children.Add(neuerEintragFuerPopUp);
                            ThisContent.EingabeBox.Text = string.Empty;                            
                            ThisContent.OnEintragStackChanged();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removing from Eintraege first raises CollectionChanged with OldItems only, which updates
        /// the count and hint without building boxes. The box is then taken out of the stack it
        /// belongs to, and its detail handlers are detached.
        /// </summary>
        private void EintragEntfernen(T eintrag, EintragBox<T> box, bool popUpStack)
        {
            Eintraege.Remove(eintrag);

            if (popUpStack)
                ThisContent.EintragPopupStack.Children.Remove(box);
            else
                ThisContent.EintragStack.Children.Remove(box);

            box.ZeigeDetails -= NeuerEintrag_ZeigeDetails;
            box.ZeigeDetailsNichtMehr -= NeuerEintrag_ZeigeDetailsNichtMehr;

            NachEintragEntfernen();
        }

        /// <summary>
        /// Runs after every removal of either kind, closing the suggestion popup and unchecking the
        /// drop-down button.
        /// </summary>
        private void NachEintragEntfernen()
        {
            ThisContent.VorschlaegePopUp.IsOpen = false;
            ThisContent.DropDownButton.IsChecked = false;
        }

        /// <summary>
        /// Reverses NeuerEintrag_ZeigeDetails by pointing the grid back at the current suggestions,
        /// dropping the entry filter and restoring the popup to its saved state.
        /// </summary>
        private void NeuerEintrag_ZeigeDetailsNichtMehr(object sender, T e)
        {
            ThisContent.AutoCommpleteDataGrid.ItemsSource = AutoCompleteVorschlaege;
            EintraegeCollectionViewSource.Filter -= EintraegeCollectionViewSource_Filter;
            ThisContent.PopUpOpen = _popWarOffen;

            _hoverItem = default(T);
        }

        /// <summary>
        /// Saves the popup state and forces the popup open. Adding the filter to the view source
        /// then narrows the entries view to the hovered item, so the grid shows only its row.
        /// </summary>
        private void NeuerEintrag_ZeigeDetails(object sender, T e)
        {
            _hoverItem = e;
            _popWarOffen = ThisContent.PopUpOpen;
            ThisContent.PopUpOpen = true;

            ThisContent.AutoCommpleteDataGrid.ItemsSource = EintraegeCollectionView;
            EintraegeCollectionViewSource.Filter += EintraegeCollectionViewSource_Filter;
        }

        private void EintraegeCollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item is T item)
            {
                // Uses the default comparer, so a T that does not override Equals matches only the
                // same instance.
                if (EqualityComparer<T>.Default.Equals(item, _hoverItem))
                    e.Accepted = true;
                else
                    e.Accepted = false;
            }
        }
        #endregion

        #region Results for Query (And Search)

        public List<T> ErgebnisQuelle
        {
            get { return (List<T>)GetValue(ErgebnisQuelleProperty); }
            set { SetValue(ErgebnisQuelleProperty, value); }
        }

        private static void OnErgebnisQuelleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var autoBox = sender as AutoCompleteBox<T>;
            if (autoBox != null)
            {
                if (e.NewValue is List<T> neuerWert)
                {
                    // Only a non-empty result checks the drop-down button; an empty list leaves
                    // the button as it was.
                    if (neuerWert.Count > 0)
                        autoBox.ThisContent.DropDownButton.IsChecked = true;

                    // Ties these results to the request that was sent, which is what
                    // SucheBeschleunigt later compares against. Assigning the same list instance
                    // again raises no change, so this step runs only for a new list.
                    autoBox._letzterSuchwert = autoBox._letzteSuchanfrage;

                    autoBox.ThisContent.LadeAnimation.Visibility = Visibility.Collapsed;
                    // Through SuchRueckgabe, this reaches the AutoCompleteVorschlaege setter,
                    // which opens or closes the popup.
                    autoBox.SuchRueckgabe = neuerWert;
                }
            }
        }

        public CollectionViewSource AutoCompleteVorschlaegeCollectionViewSource { get; set; }
        public ICollectionView AutoCompleteVorschlaegeCollectionView { get; set; }

        public IEnumerable<T> AutoCompleteVorschlaege
        {
            get
            {
                return _autoCompleteVorschlaege;
            }
            // A non-empty value becomes the source of a fresh view that the grid shows, and the
            // popup opens; an empty one only closes the popup. A filter handler still attached to
            // the view source applies to the new view as well, which is why SucheNormal detaches
            // the accelerated filter before asking for new results.
            set
            {
                _autoCompleteVorschlaege = value;

                if (value.Count() > 0)
                {
                    AutoCompleteVorschlaegeCollectionViewSource.Source = value;
                    AutoCompleteVorschlaegeCollectionView = AutoCompleteVorschlaegeCollectionViewSource.View;

                    ThisContent.AutoCommpleteDataGrid.ItemsSource = AutoCompleteVorschlaegeCollectionView;
                    ThisContent.PopUpOpen = true;
                    _autoCompleteVorschlaege = value;
                    OnPropertyChanged(nameof(AutoCompleteVorschlaege));
                }
                else
                {
                    ThisContent.PopUpOpen = false;
                }
            }
        }
        public IEnumerable<T> SuchRueckgabe
        {
            get
            {
                return _suchRueckgabe;
            }
            set
            {
                _suchRueckgabe = value;
                AutoCompleteVorschlaege = value;
            }
        }

        #endregion

        #region Suchbarkeit allgemein (Events)
        /// <summary>
        /// Handles the user's typing: publishes the text, then either filters the held results in
        /// memory or starts a normal, possibly delayed, search.
        /// </summary>
        private void EingabeBox_TextChanged(object sender, Controls.TextChangedEventArgs e)
        {
            if (_textChangedDurchProperty) // Führe nichts bei Event aus, wenn der Text von der Eigenschaft gesetzt wurde
            {
                _textChangedDurchProperty = false;
                return;
            }


            ThisContent.PopUpOpen = false;
            TextHatSichGeaendert?.Invoke(this, ThisContent.EingabeBox.Text);
            // This goes through the CLR setter, so OnTextPropertyChanged sees the internal flag
            // and does not write the text back into the box.
            Text = ThisContent.EingabeBox.Text;
            ThisContent.LadeAnimation.Visibility = Visibility.Collapsed;

            if (string.IsNullOrEmpty(ThisContent.EingabeBox.Text))
                ThisContent.TimerVisualisierung.Visibility = Visibility.Collapsed;


            // Stopping the timer on every keystroke resets the wait. With WarteZeit at 300, typing
            // a letter every 200 ms runs the command only once, 300 ms after the last letter.
            if (_timer != null && _timer.IsEnabled)
            {
                _timer.Stop();
            }

            // The accelerated path needs results from an earlier request. Until the first
            // ErgebnisQuelle arrives, each change takes the normal path.
            if (BeschleunigteSuche && _letzterSuchwert != null)
            {
                if (_letzterSuchwert.Typ == SuchAnfrageTyp.Text)
                {
                    if (!string.IsNullOrEmpty(ThisContent.EingabeBox.Text))
                    {
                        SucheBeschleunigt(SuchAnfrageTyp.Text);
                    }
                    else
                    {
                        ThisContent.PopUpOpen = false;
                        ThisContent.DropDownButton.IsChecked = false;
                    }
                }
                // After a drop-down request, every change, even to empty text, is filtered in
                // memory, and the method returns without a normal search.
                if (_letzterSuchwert.Typ == SuchAnfrageTyp.DropDown)
                {
                    SucheBeschleunigt(SuchAnfrageTyp.DropDown);
                    return;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(ThisContent.EingabeBox.Text))
                    return;
                else
                {
                    SucheNormal();
                }
            }
        }
        #endregion Suchbarkeit allgemein (Events)

        #region Normale Suche

        /// <summary>
        /// The accelerated filter is detached first so that the next results show unfiltered, and
        /// the popup stays closed until those results arrive.
        /// </summary>
        private void SucheNormal()
        {
            AutoCompleteVorschlaegeCollectionViewSource.Filter -= BeschleunigteSuche_Filter;

            ThisContent.PopUpOpen = false;
            ThisContent.DropDownButton.IsChecked = false;

            if (WarteZeit > 0)
            {
                Zeitablauf();
            }
            else if (WarteZeit == 0)
            {
                ExecuteAutoCompleteCommand(false);
            }
        }

        #endregion Normale Suche


        #region Beschleunigte Suche

        /// <summary>
        /// Die beschleunigte Suche interagiert direkt mit den im Speicher vorhandenen Ergebnissen. 
        /// Sie Filtert Rückgaben die nicht der aktuellen Eingabe entsprechen.
        /// Bei vorhandenen Ergebnissen wird die AuswahlBox geöffnet.
        /// Passt die Eingabe nicht mehr zur letzten Suche, wird bei Texteingabe normal gesucht.
        /// </summary>
        private void SucheBeschleunigt(SuchAnfrageTyp typ)
        {
            // Accelerated filtering applies only while the input still starts with the text of the
            // last answered request, ignoring case. Example: after a search for "ber", typing
            // "Berl" gives index 0 and filters locally, whereas "ma" gives -1 and falls back to
            // SucheNormal for text requests.
            if (ThisContent.EingabeBox.Text.IndexOf(_letzterSuchwert.Text, StringComparison.OrdinalIgnoreCase) == 0)
            {
                ThisContent.AutoCommpleteDataGrid.ItemsSource = AutoCompleteVorschlaegeCollectionView;

                // Removing and re-adding the handler keeps a single subscription, and adding it
                // makes the view run the filter again against the current input.
                AutoCompleteVorschlaegeCollectionViewSource.Filter -= BeschleunigteSuche_Filter;
                AutoCompleteVorschlaegeCollectionViewSource.Filter += BeschleunigteSuche_Filter;

                // Counts the rows that survive the filter to decide whether the popup and button
                // show results.
                if ((AutoCompleteVorschlaegeCollectionViewSource.View?.Cast<T>()?.Count() ?? 0) > 0)
                {
                    ThisContent.PopUpOpen = true;
                    ThisContent.DropDownButton.IsChecked = true;
                }
                else
                {
                    ThisContent.PopUpOpen = false;
                    ThisContent.DropDownButton.IsChecked = false;
                }
                return;
            }
            else if (typ == SuchAnfrageTyp.Text)
            {
                SucheNormal();
            }
        }
        /// <summary>
        /// Bereinigt Ergebnisse sobald Texteingabe nicht mehr kongruent ist
        /// </summary>
        private void BeschleunigteSuche_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item is T ergebnis)
            {
                // Reads the property named by SuchPropertyName through reflection on each item,
                // every time the filter runs, and compares its string form as a prefix, ignoring
                // case. Example: a value of "Berlin" is accepted for the input "ber" and rejected
                // for "lin".
                if (ergebnis.GetType().GetProperty(SuchPropertyName).GetValue(ergebnis, null).ToString().StartsWith(ThisContent.EingabeBox.Text, StringComparison.OrdinalIgnoreCase))
                    e.Accepted = true;
                else
                    e.Accepted = false;
            }
        }
        #endregion Beschleunigte Suche


        #region Dropdown & Button
        private void InTextBoxWechselnAufTastendruck(object sender, KeyEventArgs e)
        {
            // Up on the first row clears the selection and hands focus back to the text box.
            if (e.Key == Key.Up && ThisContent.AutoCommpleteDataGrid.SelectedItem == ThisContent.AutoCommpleteDataGrid.Items[0])
            {
                ThisContent.AutoCommpleteDataGrid.SelectedItem = null;
                ThisContent.EingabeBox.Focus();
            }
        }

        private void BoxLoeschenAufTastendruck(object sender, KeyEventArgs e)
        {
            // Box löschen
            if (e.Key == Key.Back)
            {
                // Backspace with the caret at the start removes an entry. The child just before
                // the last one in EintragStack is treated as the newest entry, so there must be
                // more than one child.
                if (ThisContent.EingabeBox.CaretIndex == 0 && ThisContent.EintragStack.Children.Count > 1)
                {
                    if (ThisContent.EintragStack.Children[ThisContent.EintragStack.Children.Count - 2] is EintragBox<T> boxT)
                        boxT.EntfernenAction?.Invoke();
                    else if (ThisContent.EintragStack.Children[ThisContent.EintragStack.Children.Count - 2] is EintragBox<string> boxStr)
                        boxStr.EntfernenAction?.Invoke();
                }
            }
        }

        private void InDropDownWechselnAufTastendruck(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                // With suggestions showing, Down moves focus into the grid and then onto the first
                // row, if that row's container has already been generated.
                if (ThisContent.PopUpOpen)
                {
                    ThisContent.AutoCommpleteDataGrid?.Focus();
                    var gridRow = ThisContent.AutoCommpleteDataGrid.ItemContainerGenerator.ContainerFromIndex(0) as Controls.DataGridRow;                    
                    if (gridRow  != null)
                    {
                        FocusManager.SetIsFocusScope(gridRow, true);
                        FocusManager.SetFocusedElement(gridRow, gridRow);
                    }
                }
                else if (NutzeDropDownButton)
                {
                    ThisContent.DropDownButton.IsChecked = true;
                    ThisContent.LadeAnimation.Visibility = Visibility.Visible;
                    DropDownIsClickChecked(this, true);
                    ExecuteAutoCompleteCommand(true);
                }
            }
        }

        private void ErstelleBoxAufEnter(object sender, KeyEventArgs e)
        {
            // Enter with a non-empty input creates an entry, provided the limit allows it.
            if (e.Key == Key.Return && !string.IsNullOrEmpty(ThisContent.EingabeBox.Text))
            {
                // Example: with MaxEintraege 3 and two entries, the new one is added; with three,
                // only the hint is highlighted.
                if (GesamtEintragAnzahl < MaxEintraege || MaxEintraege == 0)
                {
                    var suchergebnisse = AutoCompleteVorschlaegeCollectionViewSource.View?.Cast<T>();
                    // A single visible suggestion in an open popup is taken as the item. Otherwise
                    // the raw text becomes a string entry.
                    if (suchergebnisse != null && suchergebnisse.Count() == 1 && ThisContent.VorschlaegePopUp.IsOpen)
                    {
                        Eintraege.Add(suchergebnisse.ToList()[0]);
                    }
                    else if (NutzeStrings)
                    {
                        StringEintraege?.Add(ThisContent.EingabeBox.Text);
                    }

                    ThisContent.TimerVisualisierung.Visibility = Visibility.Collapsed;
                    ThisContent.TimerVisualisierungHelferBorder.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ThisContent.HinweisHervorheben();
                }
            }
        }

        /// <summary>
        /// Fügt selektiertes Ergebnis aus Liste zu Einträgen hinzu.
        /// </summary>
        private void ThisContent_GridSelektiert(object sender, EventArgs e)
        {
            if (ThisContent.AutoCommpleteDataGrid.SelectedItem is T eintrag)
            {
                if (!Eintraege.Contains(eintrag))
                {
                    if (GesamtEintragAnzahl < MaxEintraege || MaxEintraege == 0)
                    {
                        Eintraege.Add(eintrag);
                    }
                    else
                    {
                        ThisContent.HinweisHervorheben();
                    }
                    ThisContent.EingabeBox.Focus();
                }
            }
        }

        private void DropDownButton_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so the two separate checks leave an indeterminate state
            // without any action.
            if (ThisContent.DropDownButton.IsChecked == true)
            {
                // The loading animation stays visible until ErgebnisQuelle arrives or the text
                // changes.
                ThisContent.LadeAnimation.Visibility = Visibility.Visible;
                DropDownIsClickChecked(this, true);
                ExecuteAutoCompleteCommand(true);
            }

            if (ThisContent.DropDownButton.IsChecked == false)
            {
                ThisContent.VorschlaegePopUp.IsOpen = false;
                DropDownIsClickChecked(this, false);
            }
        }

        #endregion

        #region Allgemeine Methoden


        /// <summary>
        /// Shows the count against the limit once the limit is reached. Example: MaxEintraege 3
        /// with three entries shows "3 / 3", and dropping to two hides the hint. When MaxEintraege
        /// is 0 the hint is left untouched.
        /// </summary>
        private void OnGesamtEintragAnzahlChanged()
        {
            if (MaxEintraege != 0)
            {
                if (GesamtEintragAnzahl >= MaxEintraege)
                {
                    ThisContent.Hinweis.Visibility = Visibility.Visible;
                    ThisContent.Hinweis.Text = GesamtEintragAnzahl.ToString() + " / " + MaxEintraege.ToString();
                }
                else
                    ThisContent.Hinweis.Visibility = Visibility.Collapsed;
            }
        }         
        #endregion


        #region Verzögerungs-Timer

        /// <summary>
        /// The interval is read from WarteZeit only when the timer is created, so later changes to
        /// WarteZeit do not reach an existing timer. Enabling the timer after TextChanged has
        /// stopped it starts the full interval again.
        /// </summary>
        private void Zeitablauf()
        {
            if (_timer == null)
            {
                _timer = new DispatcherTimer();
                _timer.Interval = TimeSpan.FromMilliseconds(WarteZeit);
                _timer.Tick += Timer_Tick;
            }

            _timer.IsEnabled = true;

            if (ZeigeTimerVisualisierung)
                StarteTimerAnimation();
        }

        /// <summary>
        /// The indicator is reset to zero size, then grows to 24 over the timer's interval, so it
        /// fills exactly as the wait runs out. Example: an interval of 500 ms takes it from 0 to 24
        /// in 500 ms.
        /// </summary>
        private void StarteTimerAnimation()
        {
            ThisContent.TimerVisualisierung.Height = 0;
            ThisContent.TimerVisualisierung.Width = 0;
            ThisContent.TimerVisualisierung.Visibility = Visibility.Visible;
            ThisContent.TimerVisualisierungHelferBorder.Visibility = Visibility.Visible;

            var anim = new System.Windows.Media.Animation.DoubleAnimation
            {
                From = 0,
                To = 24,
                Duration = new Duration(_timer.Interval),
                AutoReverse = false
            };

            ThisContent.TimerVisualisierung.BeginAnimation(HeightProperty, anim);
            ThisContent.TimerVisualisierung.BeginAnimation(WidthProperty, anim);
          
          

        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // A DispatcherTimer keeps ticking until stopped, so it is stopped first to run the
            // command only once per wait.
            _timer.Stop();
            ThisContent.LadeAnimation.Visibility = Visibility.Visible;

            ThisContent.TimerVisualisierung.Visibility = Visibility.Collapsed;
            ThisContent.TimerVisualisierungHelferBorder.Visibility = Visibility.Collapsed;
            ExecuteAutoCompleteCommand(false);
        }
        #endregion
        
        /// <summary>
        /// The request is recorded before the command runs. Results set synchronously inside
        /// Execute are therefore still paired with this request in OnErgebnisQuelleChanged.
        /// </summary>
        private void ExecuteAutoCompleteCommand(bool dropDownButton)
        {
            if (dropDownButton)
            {
                _letzteSuchanfrage = new SuchAnfrage { Text = ThisContent.EingabeBox.Text, Typ = SuchAnfrageTyp.DropDown };
            }
            else
            {
                _letzteSuchanfrage = new SuchAnfrage { Text = ThisContent.EingabeBox.Text, Typ = SuchAnfrageTyp.Text };
            }

            AutoCompleteCommand?.Execute(AutoCompleteCommandParameter);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The caller's member name is the default, and Eintraege and AutoCompleteVorschlaege pass
        /// their names explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
