/*
 * Supplies fixed sample data for a new-message form. The constructor puts three sample addresses
 * into both the Adressen and CC lists, while the other collections and texts start null. Most
 * properties just store what is assigned through SetProperty from BindableBase, but
 * FehlerMeldungAn is a plain auto-property that bypasses it. DeleteCommand is built on first read
 * and only writes its argument to the console.
 */
using Prilaria.Common;
using Prilaria.Common.Wpf.Command;
using Prilaria.Controls.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Mail;
using System.Windows.Input;

namespace Prilaria.Connect.DesignData
{
    public class DesignNeueNachrichtViewModel : BindableBase
    {
        private ObservableCollection<Adresse> _adressen = new ObservableCollection<Adresse>();
        private ObservableCollection<Adresse> _cc = new ObservableCollection<Adresse>();
        private ObservableCollection<Datei> _anhaenge;
        private ObservableCollection<Adresse> _autoCompleteVorschlägeAn;
        private List<Adresse> _autoCompleteVorschlägeCc;
        private string _fehlerMeldungCc;

        public DesignNeueNachrichtViewModel()
        {
            for (int i = 0; i < 3; i++)
            {
                // Each Adresse object is added to both lists, so Adressen and CC hold the same
                // three instances, and a change to one entry's Mail or Display shows in both; i
                // runs from 0 to 2 and numbers the texts.
                var adresse = new Adresse()
                {
                    Mail = $"ron.stoppable{i}@kim.possible",
                    Display = $"RonStoppable {i}"
                };

                Adressen.Add(adresse);
                CC.Add(adresse);
            }
        }
        public ObservableCollection<Adresse> Adressen
        {
            get { return _adressen; }
            set { SetProperty(ref _adressen, value); }
        }
        public ObservableCollection<Datei> Anhaenge
        {
            get { return _anhaenge; }
            set { SetProperty(ref _anhaenge, value); }
        }
        /// <summary>
        /// AnText and CcText have setters that discard the value and no getter, so a binding may
        /// write them but nothing is kept or readable.
        /// </summary>
        public int AnText { set { } }
        public int CcText { set { } }
        public ObservableCollection<Adresse> AutoCompleteVorschlägeAn
        {
            get { return _autoCompleteVorschlägeAn; }
            set { SetProperty(ref _autoCompleteVorschlägeAn, value); }
        }
        public ObservableCollection<Adresse> CC
        {
            get { return _cc; }
            set { SetProperty(ref _cc, value); }
        }
        public List<Adresse> AutoCompleteVorschlägeCc
        {
            get { return _autoCompleteVorschlägeCc; }
            set { SetProperty(ref _autoCompleteVorschlägeCc, value); }
        }

        public string FehlerMeldungAn { get; set; }

        public string FehlerMeldungCc
        {
            get { return _fehlerMeldungCc; }
            set { SetProperty(ref _fehlerMeldungCc, value); }
        }

        /// <summary>
        /// No value is assigned to this getter-only property in this class, so it reads as null.
        /// </summary>
        public ICommand AutoCompleteSucheCommand { get; }

        public ICommand _deleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                // The ?? creates the RelayCommand on the first read only and returns that same
                // instance on every later read.
                return _deleteCommand ?? (_deleteCommand = new RelayCommand<object>(Delete));
            }
        }

        private void Delete(object obj)
        {
            Console.WriteLine(obj);
        }
    }
}
