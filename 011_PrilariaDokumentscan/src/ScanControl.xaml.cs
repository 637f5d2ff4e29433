using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using Prilaria.Dokumentscan.WinForms;
using Prilaria.Style.Wpf.CustomControls;

using Button = System.Windows.Controls.Button;

namespace Prilaria.Dokumentscan
{
	/// <summary>
	/// Interaction logic for ScanControl.xaml
	/// </summary>
	public partial class ScanControl
	{
		/// <summary>
		/// Abhängigkeitseigenschaft für den zuletzt erzeugten Speicherpfad
		/// </summary>
		public static readonly DependencyProperty ErzeugterSpeicherPfadProperty =
			DependencyProperty.Register("ErzeugterSpeicherPfad", typeof(string), typeof(ScanControl));

		/// <summary>
		/// Abhängigkeitseigenschaft für den Weiter-Command
		/// </summary>
		public static readonly DependencyProperty WeiterCommandProperty =
			DependencyProperty.Register("WeiterCommand", typeof(ICommand), typeof(ScanControl));

		/// <summary>
		/// Abhängigkeitseigenschaft für eine Funktion die den eindeutigen (Speicher)Pfad als String zurückliefert
		/// </summary>
		public static readonly DependencyProperty GibPfadFuncProperty =
			DependencyProperty.Register("GibPfadFunc", typeof(Func<string>), typeof(ScanControl));

		/// <summary>
		/// Abhängigkeitseigenschaft für den Pfad der ini-Datei
		/// </summary>
		public static readonly DependencyProperty IniPfadProperty =
			DependencyProperty.Register("IniPfad", typeof(string), typeof(ScanControl));

		/// <summary>
		/// Abhängigkeitseigenschaft für eine mögliche Aktion, falls kein Scanner gefunden wird
		/// </summary>
		public static readonly DependencyProperty OnNoScannerActionProperty =
			DependencyProperty.Register("OnNoScannerAction", typeof(Action), typeof(ScanControl));

		/// <summary>
		/// Abhängigkeitseigenschaft für Caption der Bitmap-Property
		/// </summary>
		public static readonly DependencyProperty StationProperty =
			DependencyProperty.Register("Station", typeof(string), typeof(ScanControl));

		private WfScanControl _scanControl; //Scantool	
		private string _pseudoPfad; //nur als Übergabe für das Scantool ein "Pseudopfad", der aber natürlich nicht existiert 
		private WindowsFormsHost _host; //Host des aktuellen Scantools


		/// <summary>
		/// Standardkonstruktor
		/// </summary>
		public ScanControl()
		{
			InitializeComponent();

			Loaded += ScanControl_Loaded;
			Unloaded += ScanControl_Unloaded;
		}

		/// <summary>
		/// Der zuletzt erzeugte Speicherpfad
		/// </summary>
		public string ErzeugterSpeicherPfad
		{
			get => (string)GetValue(ErzeugterSpeicherPfadProperty);

		    set => SetValue(ErzeugterSpeicherPfadProperty, value);
		}

		/// <summary>
		/// Der Weiter-Command, der beim Klick auf den Abschluss-Button ausgelöst wird
		/// </summary>
		public ICommand WeiterCommand
		{
			get => (ICommand)GetValue(WeiterCommandProperty);

		    set => SetValue(WeiterCommandProperty, value);
		}

		/// <summary>
		/// Eine Funktion die den eindeutigen (Speicher)Pfad als String zurückliefert
		/// </summary>
		public Func<string> GibPfadFunc
		{
			get => (Func<string>)GetValue(GibPfadFuncProperty);

		    set => SetValue(GibPfadFuncProperty, value);
		}

		/// <summary>
		/// Der Pfad der ScanControl-ini-Datei mit den Zugriffsrechten des Users (optional)
		/// </summary>
		public string IniPfad
		{
			get => (string)GetValue(IniPfadProperty);

		    set => SetValue(IniPfadProperty, value);
		}

		/// <summary>
		/// Eine Aktion, die ausgeführt wird, falls kein Scanner gefunden wird (optional)
		/// </summary>
		public Action OnNoScannerAction
		{
			get => (Action)GetValue(OnNoScannerActionProperty);

		    set => SetValue(OnNoScannerActionProperty, value);
		}

		/// <summary>
		/// Captiontext für den angezeigen Datenträger (optional)
		/// </summary>
		public string Station
		{
			get => (string)GetValue(StationProperty);

		    set => SetValue(StationProperty, value);
		}


		#region ScanControl-Events


		/// <summary>
		/// Event-Handler für das Laden der Oberfläche
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void ScanControl_Loaded(object sender, RoutedEventArgs e)
		{
			// A new WinForms host and scan control are created on every Loaded event.
			var host = new WindowsFormsHost();
			_scanControl = new WfScanControl();
			host.Child = _scanControl;
			ScanControlHostGrid.Children.Add(host);
			_host = host;

			// This must come after _scanControl is assigned, because it calls IsPicturePresent on
			// it. A freshly created control normally starts with the edit buttons disabled.
			SetEditButtonStatus();

			// IniPfad is optional. Without it the scan control gets no IniHelfer. IniHelper and
			// Station are set before Init so that Init can use them.
			_scanControl.IniHelper = IniPfad == null
										 ? null
										 : new IniHelfer(IniPfad);

			_scanControl.Station = Station;
			_scanControl.Init();

			// These handlers are attached only after Init has returned.
			_scanControl.CroppedEvent += Cropped;
			_scanControl.NoScannerEvent += OnNoScanner;
		}


		/// <summary>
		/// Event-Handler für das Verlassen der Oberfläche
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void ScanControl_Unloaded(object sender, RoutedEventArgs e)
		{
			// This undoes the lock set in ScanAddButton_Click and clears the per-document state. A
			// later Loaded builds a new scan control.
			ScanButton.IsEnabled = true;
			_pseudoPfad = null;
			if (_scanControl != null)
			{
				_scanControl.CroppedEvent -= Cropped;
				_scanControl.NoScannerEvent -= OnNoScanner;
			}
			if (_host != null)
			{
				ScanControlHostGrid.Children.Remove(_host);
				_host.Dispose();
				_host = null;
			}
			if (_scanControl != null)
			{
				_scanControl.Dispose();
			}
			_scanControl = null;
		}

		/// <summary>
		/// Event-Handler, falls kein Scanner gefunden wird
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void OnNoScanner(object sender, EventArgs e)
		{
			// This is optional. If no action is set, a missing scanner is silently ignored here.
			if (OnNoScannerAction != null)
			{
				OnNoScannerAction();
			}
		}
	
		
		private void SetEditButtonStatus()
		{
			if (!_scanControl.IsPicturePresent())
			{
				DisableEditButtons();
			}
			else
			{
				EnableEditButtons();
			}
		}

		#endregion

		#region Button ScanControl

		/// <summary>
		/// Button-Event - Status der Edit-Buttons setzen
		/// </summary>
		private void DisableEditButtons()
		{
			ZoomPlusButton.IsEnabled = false;
			ZoomMinusButton.IsEnabled = false;
			MaxButton.IsEnabled = false;
			FitButton.IsEnabled = false;
			MirrorHorizontalButton.IsEnabled = false;
			MirrorVerticalButton.IsEnabled = false;
			RotateRightButton.IsEnabled = false;
			RotateLeftButton.IsEnabled = false;
			CropButton.IsEnabled = false;
			UndoCropButton.IsEnabled = false;
			ScanAddButton.IsEnabled = false;
			SaveButton.IsEnabled = false;
		}

		/// <summary>
		/// Button-Event - Status der Edit-Buttons setzen
		/// </summary>
		private void EnableEditButtons()
		{
			ZoomPlusButton.IsEnabled = true;
			ZoomMinusButton.IsEnabled = true;
			MaxButton.IsEnabled = true;
			FitButton.IsEnabled = true;
			MirrorHorizontalButton.IsEnabled = true;
			MirrorVerticalButton.IsEnabled = true;
			RotateRightButton.IsEnabled = true;
			RotateLeftButton.IsEnabled = true;
			CropButton.IsEnabled = true;
			// Undo stays disabled even when a picture is present. Only the Cropped event enables
			// it, after an actual crop.
			UndoCropButton.IsEnabled = false;
			ScanAddButton.IsEnabled = true;
			SaveButton.IsEnabled = true;
		}	

		/// <summary>
		/// Button-Event - Rotate links
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void RotateLeftButton_Click(object sender, RoutedEventArgs e)
		{
			_scanControl.Rotate(true);
		}

		/// <summary>
		/// Button-Event - Rotate rechts
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void RotateRightButton_Click(object sender, RoutedEventArgs e)
		{
			_scanControl.Rotate(false);
		}

		/// <summary>
		/// Button-Event - Mirror Horizontal
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void MirrorHorizontalButton_Click(object sender, RoutedEventArgs e)
		{
			_scanControl.Reverse();
		}

		/// <summary>
		/// Button-Event - Mirror Vertical
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void MirrorVerticalButton_Click(object sender, RoutedEventArgs e)
		{
			_scanControl.Flip();
		}
	
		/// <summary>
		/// Button-Event - Scanvorgang
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void ScanButton_Click(object sender, RoutedEventArgs e)
		{
			_scanControl.TwainAcquire();
			// After a scan the view uses the same zoom mode as the Max button.
			_scanControl.FitDoc(true);
			SetEditButtonStatus();
			// The path is requested only after the scan has run, so each new scan gets a fresh
			// path from the host. Pages added later reuse it until the next scan.
			_pseudoPfad = GibPfadFunc == null
							  ? null
							  : GibPfadFunc();
		}

		/// <summary>
		/// Button-Event - Zoom fit
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void FitButton_Click(object sender, RoutedEventArgs e)
		{
			_scanControl.FitDoc(false);
		}

		/// <summary>
		/// Button-Event - Zoom max
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void MaxButton_Click(object sender, RoutedEventArgs e)
		{
			_scanControl.FitDoc(true);
		}

		/// <summary>
		/// Button-Event - Zoom +
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void ZoomPlusButton_Click(object sender, RoutedEventArgs e)
		{
			_scanControl.Zoom(25);
		}

		/// <summary>
		/// Button-EVent - Zoom -
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void ZoomMinusButton_Click(object sender, RoutedEventArgs e)
		{
			_scanControl.Zoom(-25);
		}

		/// <summary>
		/// Button-Event - Bildausschnitt festlegen
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void CropButton_Click(object sender, RoutedEventArgs e)
		{
			// IsChecked is a nullable bool. The indeterminate state (null) is treated like
			// unchecked and ends crop mode.
			if (CropButton.IsChecked != null &&	CropButton.IsChecked.Value)
			{
				_scanControl.Crop(true);
			}
			else
			{
				_scanControl.Crop(false);
			}
		}

		/// <summary>
		/// Button-Event - Crop rückgängig-Button
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void UndoCropButton_Click(object sender, RoutedEventArgs e)
		{
			_scanControl.UndoCrop();
			// A crop can be undone once. Another crop raises Cropped and enables the button again.
			UndoCropButton.IsEnabled = false;
		}

		/// <summary>
		/// Event-Handler für das Beschneiden eines Bildes
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void Cropped(object sender, EventArgs e)
		{
			UndoCropButton.IsEnabled = true;
		}

		/// <summary>
		/// Button-Event - Dokument zu contr_path hinzufügen bzw. Dokument(e) an dieser Stelle im contr_path speichern
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void SaveButton_Click(object sender, RoutedEventArgs e)
		{
			// The target is the pseudo path with its extension removed, in the same folder. For
			// example, "C:\Scans\0815.tif" becomes "C:\Scans\0815". _pseudoPfad is set only in
			// ScanButton_Click, so saving needs an earlier scan and a GibPfadFunc. If it is null,
			// Path.Combine throws here.
			string sPath = Path.Combine(Path.GetDirectoryName(_pseudoPfad),
										Path.GetFileNameWithoutExtension(_pseudoPfad));

			SaveSettings result = _scanControl.Save(sPath, false);

			// A null result leaves ErzeugterSpeicherPfad at its previous value, but WeiterCommand
			// still runs below.
			if (result != null)
			{
				ErzeugterSpeicherPfad = result.Path;
			}
			// After saving, no more pages can be added to this document.
			ScanAddButton.IsEnabled = false;

			// This is optional. Without a command the control stays on screen after saving.
			if (WeiterCommand != null)
			{
				WeiterCommand.Execute(null);
			}
		}

		/// <summary>
		/// Button-Event - Dokument zu contr_path hinzufügen
		/// </summary>
		/// <param name="sender">Auslöser</param>
		/// <param name="e">Ereignis</param>
		private void ScanAddButton_Click(object sender, RoutedEventArgs e)
		{
			// Once a page has been appended, a new scan is blocked so that every appended page
			// shares the current _pseudoPfad. Only Unloaded enables the scan button again.
			ScanButton.IsEnabled = false;

			// This is derived the same way as in SaveButton_Click. Append and Save have to agree
			// on this base path.
			string sPath = Path.Combine(Path.GetDirectoryName(_pseudoPfad),
										Path.GetFileNameWithoutExtension(_pseudoPfad));

			_scanControl.Append(sPath);
		}

		private void ChangeScannerButton_Click(object sender, RoutedEventArgs e)
		{
			_scanControl.TwainSelect();

		}

		#endregion
	}
}
