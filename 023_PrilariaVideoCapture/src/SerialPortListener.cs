using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Logger;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Timers;

namespace Prilaria.VideoCapture;

public class SerialPortListener
{
    private readonly string _iniPfad;

    private readonly string _station;

    private readonly ILogger _logger;

    private readonly Action<ToastEventArgs> _toast;

    private string _portNumber;

    private string _delay;

    private string _clickTime;


    private SerialPort _serialPort;

    private Timer _checkPinsTimer;
    private System.Windows.Threading.DispatcherTimer _triggerTimer;

    private bool _rtsEnable;
    private bool _ctsHolding;
    private bool _dsrHolding;
    private bool _dtrEnable;

    private bool _pinsChanged;

    private bool _triggeredLastTime;

    /// <summary>
    /// Ereignis, wenn der Fußschalter betätigt wurde.
    /// </summary>
    public event EventHandler TriggeredEvent;

    /// <summary>
    /// Konstruktor für die Behandlung des Fußschalters.
    /// </summary>
    /// <param name="iniPfad">Pfad zur elwin.ini</param>
    /// <param name="station">Stationsname</param>
    /// <param name="logger"></param>
    /// <param name="toastAction">Aktion zum Anzeigen von Toast-Benachrichtigungen</param>
    public SerialPortListener(string iniPfad, string station, ILogger logger, Action<ToastEventArgs> toastAction)
    {
        // Parameter auf die Variablen übernehmen
        _iniPfad = iniPfad;
        _station = station;
        _logger = logger;
        _toast = toastAction;

        _pinsChanged = false;
        _triggeredLastTime = false;
    }

    /// <summary>
    /// Startet die Behandlung des Fußschalters
    /// </summary>
    public void Start()
    {
        _logger?.Info("Start SerialPortListener für Fußschalter");

        if (!ReadIni())
        {
            // Falls laut EL-Systemeinstellungen kein Fußschalter verwendet werden soll, dann wird die Aktion hier abgebrochen
            _logger?.Info("SerialPortListener Start abgebrochen, weil laut elwin.ini kein Fußschalter verwendet werden soll.");
            return;
        }

        // The pins must be read after the port is open, because they are the baseline that
        // CheckPins compares against.
        if (InitPort())
        {
            _logger?.Info($"Port {_serialPort.PortName} wurde geöffnet.");

            // Ausgangslage der Pins des ComPorts auslesen
            ReadInitialPins();

            // Timer zum überprüfen des Ports und Auslösen der Aufnahme starten
            SetupTimer();
        }
    }

    /// <summary>
    /// Stoppt die Behandlung des Fußschalters
    /// und schließt den ComPort wieder.
    /// </summary>
    public void Stop()
    {
        _logger?.Info("Stop SerialPortListener für Fußschalter");

        // Timer stoppen
        if (_checkPinsTimer != null)
        {
            _checkPinsTimer.Elapsed -= CheckPins;
            _checkPinsTimer?.Stop();
        }
        if (_triggerTimer != null)
        {
            _triggerTimer.Tick -= TriggerIfPinsChanged;
            _triggerTimer.Stop();
        }

        // Port schließen
        _serialPort?.Close();
    }

    /// <summary>
    /// Liest die Ausgangszustände der Pins des ComPorts nach dem Öffnen des Ports aus.
    /// </summary>
    private void ReadInitialPins()
    {
        try
        {
            // Werte auslesen und in die Variablen schreiben
            _rtsEnable = _serialPort.RtsEnable;
            _dsrHolding = _serialPort.DsrHolding;
            _ctsHolding = _serialPort.CtsHolding;
            _dtrEnable = _serialPort.DtrEnable;

            // Werte loggen
            _logger?.Info($"Ausgangszustände ComPort: RtsEnable = {_rtsEnable} DsrHolding = {_dsrHolding} CtsHolding = {_ctsHolding} DtrEnable {_dtrEnable}");
        }
        catch (Exception ex)
        {
            _logger?.Error(ex, "Fehler beim Auslesen der Ausgangszustände der Pins des ComPorts");
        }
    }

    /// <summary>
    /// Timer zum Überprüfen, ob sich die Pins verändert hatten und Aufnahme
    /// auslösen, wenn sie es hatten.
    /// </summary>
    private void SetupTimer()
    {
        // Variablen aus strings holen
        if (!int.TryParse(_delay, out int delayMs))
        {
            // Abbrechen, wenn der Wert keine Ganzzahl ist
            _logger?.Error($"Minimaler Bildabstand {_delay} konnte nicht in eine Ganzzahl gewandelt werden");
            // If parsing fails, no timers are created and the port stays open without being polled
            // until Stop closes it.
            return;
        }
        if (!int.TryParse(_clickTime, out int clickTimeMs))
        {
            // Abbrechen, wenn der Wert keine Ganzzahl ist
            _logger?.Error($"Trittdauer {_clickTime} konnte nicht in eine Ganzzahl gewandelt werden");
            return;
        }

        // Timer konfigurieren zum Abfragen des ComPorts
        _checkPinsTimer = new Timer();
        // The pin poll uses a thread-pool timer and is independent of the UI thread. The click
        // time sets how often it samples, so a press shorter than this interval can go unseen.
        _checkPinsTimer.Elapsed += CheckPins;
        _checkPinsTimer.Interval = clickTimeMs;
        _checkPinsTimer.Enabled = true;

        // Timer konfigurieren zum Prüfen, ob eine Aufnahme gemacht werden darf und die Alarm-Variable gesetzt wurde.
        _triggerTimer = new System.Windows.Threading.DispatcherTimer();
        _triggerTimer.Tick += TriggerIfPinsChanged;
        // The trigger timer runs at half the minimum gap, and a trigger always skips the next
        // tick, so two shots are at least two ticks apart. Example: a delay of 1000 gives 500 ms
        // ticks and at least 1000 ms between shots; odd values lose the remainder in integer
        // division.
        _triggerTimer.Interval = TimeSpan.FromMilliseconds(delayMs / 2);
        _triggerTimer.IsEnabled = true;

        _logger?.Info("Timer für Auslesen des COM-Ports wurden gestartet.");
    }

    /// <summary>
    /// Liest die relevanten Schlüssel für den Fußschalter
    /// aus der ini-Datei aus.
    /// </summary>
    /// <returns>True, wenn der Fußschalter verwendet werden soll. False, wenn nicht.</returns>
    private bool ReadIni()
    {
        IniHelfer iniHelper = new IniHelfer(_iniPfad);
        string verwende = iniHelper.ReadValue(_station + "-SysOptions", "FootSwitch");

        // Only exactly "J" turns the pedal on. Any other value, including an empty value or a
        // missing key, leaves it off.
        if (verwende != "J")
        {
            return false;
        }

        _portNumber = iniHelper.ReadValue(_station + "-SysOptions", "FootSwitch-ComPort");
        _delay = iniHelper.ReadValue(_station + "-SysOptions", "FootSwitch-Delay-ms");
        _clickTime = iniHelper.ReadValue(_station + "-SysOptions", "FootSwitch-Click-ms");

        // Fehlermeldungen
        List<string> missingErrors = new List<string>();

        if (string.IsNullOrWhiteSpace(_portNumber))
        {
            missingErrors.Add("Port");
        }

        if (string.IsNullOrWhiteSpace(_delay))
        {
            missingErrors.Add("minimaler Bildabstand");
        }

        if (string.IsNullOrWhiteSpace(_clickTime))
        {
            missingErrors.Add("Trittdauer");
        }

        if (missingErrors.Count > 0)
        {
            // A ToastTime of 0 is used for every error toast in this class.
            _toast?.Invoke(new ToastEventArgs
            {
                MainMessage = "Folgende Werte konnten nicht korrekt aus den Einstellungen des Fußschalters ausgelesen werden:",
                SubMessage = string.Join("\r\n", missingErrors) + "\r\n\r\nBitte prüfen Sie die Einstellungen der Schnittstelle in den EL-Systemeinstellungen.",
                Typ = ToastType.Error,
                ToastTime = 0
            });
        }

        // Standardwerte einsetzen, falls null
        _portNumber = string.IsNullOrWhiteSpace(_portNumber) ? "COM1" : "COM" + _portNumber;
        // Missing values fall back to a gap of 1000 ms and a click time of 50 ms, and the port to
        // COM1. The error toast above has already been shown, and setup still goes on.
        _delay = string.IsNullOrWhiteSpace(_delay) ? 1000.ToString() : _delay;
        _clickTime = string.IsNullOrWhiteSpace(_clickTime) ? 50.ToString() : _clickTime;

        _logger?.Info($"Fußschalter wurde initialisiert mit: Port = {_portNumber} minimaler Bildabstand = {_delay} Trittdauer = {_clickTime}");

        return true;
    }

    /// <summary>
    /// Opens the port named from the INI. Every failure is shown as a toast and logged, and then
    /// false is returned, so Start sets up no timers.
    /// </summary>
    private bool InitPort()
    {
        // Serial-Port einrichten
        _serialPort = new SerialPort
        {
            PortName = _portNumber,
            BaudRate = 9600,
            Parity = Parity.None,
            StopBits = StopBits.One,
            DataBits = 8,
        };

        // Serial-Port öffnen
        try
        {
            _serialPort.Open();
        }
        catch (UnauthorizedAccessException ex)
        {
            _toast?.Invoke(new ToastEventArgs
            {
                MainMessage = $"Fehler beim Herstellen der Verbindung zum Fußschalter auf Port {_portNumber}.",
                SubMessage = "Wahrscheinlich wird der Port durch einen anderen laufenden Prozess verwendet. Beenden Sie den anderen Prozess, wenn Sie den Fußschalter zur Bildaufnahme verwenden möchten.",
                Typ = ToastType.Error,
                ToastTime = 0
            });
            _logger?.Error(ex, $"Fehler beim Öffnen des Serial-Ports. Zugriff auf Port {_portNumber} verweigert. Wahrscheinlich wird der Port durch einen anderen laufenden Prozess verwendet.");
            return false;
        }
        catch (ArgumentOutOfRangeException ex)
        {
            _toast?.Invoke(new ToastEventArgs
            {
                MainMessage = $"Fehler beim Herstellen der Verbindung zum Fußschalter auf Port {_portNumber}.",
                SubMessage = "Einer der Parameter, mit dem der Port versucht wird zu öffnen, ist ungültig. Bitte wenden Sie sich an die Prilaria-Hotline.",
                Typ = ToastType.Error,
                ToastTime = 0
            });
            _logger?.Error(ex, $"Fehler beim Öffnen des Serial-Ports. Einer der Parameter, mit dem der Port {_portNumber} versucht wird zu initialisieren, ist ungültig.");
            return false;
        }
        catch (ArgumentException ex)
        {
            _toast?.Invoke(new ToastEventArgs
            {
                MainMessage = $"Fehler beim Herstellen der Verbindung zum Fußschalter auf Port {_portNumber}.",
                SubMessage = "Der Name des Ports ist ungültig, oder der Port wird nicht unterstützt. Bitte wenden Sie sich an Ihren Software-Betreuer.",
                Typ = ToastType.Error,
                ToastTime = 0
            });
            _logger?.Error(ex, $"Fehler beim Öffnen des Serial-Ports. Der Port-Name {_portNumber} ist ungültig oder der Port wird nicht unterstützt.");
            return false;
        }
        catch (System.IO.IOException ex)
        {
            _toast?.Invoke(new ToastEventArgs
            {
                MainMessage = $"Fehler beim Herstellen der Verbindung zum Fußschalter auf Port {_portNumber}.",
                SubMessage = "Der Port hat einen ungültigen Zustand, oder der Versuch den Status des Ports zu setzen ist gescheitert. Prüfen Sie, ob der korrekte Port in den EL-Systemeinstellungen eingestellt wurde und wenden Sie sich an Ihren Software-Betreuer, wenn dieses Problem häufiger auftritt.",
                Typ = ToastType.Error,
                ToastTime = 0
            });
            _logger?.Error(ex, $"Fehler beim Öffnen des Serial-Ports. Der Port {_portNumber} hat einen ungültigen Zustand, oder der Versuch den Status des Ports zu setzen ist gescheitert. Dies kann auftreten, wenn falsche Parameter übergeben wurden.");
            return false;
        }
        catch (InvalidOperationException ex)
        {
            _toast?.Invoke(new ToastEventArgs
            {
                MainMessage = $"Fehler beim Herstellen der Verbindung zum Fußschalter auf Port {_portNumber}.",
                SubMessage = "Der Port ist bereits geöffnet. Beenden Sie andere Prozesse, die auf den Port zugreifen.",
                Typ = ToastType.Error,
                ToastTime = 0
            });
            _logger?.Error(ex, $"Fehler beim Öffnen des Serial-Ports. Der Port {_portNumber} ist bereits geöffnet.");
            return false;
        }
        catch (Exception ex)
        {
            _toast?.Invoke(new ToastEventArgs
            {
                MainMessage = $"Fehler beim Herstellen der Verbindung zum Fußschalter auf Port {_portNumber}.",
                SubMessage = "Es ist ein unbekanntes Problem aufgetreten. Bitte wenden Sie sich an Ihren Software-Betreuer, wenn dieses Problem häufiger auftritt.",
                Typ = ToastType.Error,
                ToastTime = 0
            });
            _logger?.Error(ex, $"Fehler beim Öffnen des Serial-Ports {_portNumber}");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Prüft die Pins des ComPorts, ob sie verändert wurden, und setzt die Alarm-Variable,
    /// wenn sie verändert wurden.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CheckPins(object sender, ElapsedEventArgs e)
    {
        // Prüfen, ob irgendeiner der Pins verändert wurden, als beim Start der Applikation ausgelesen wurden
        if (_serialPort.RtsEnable != _rtsEnable ||
            _serialPort.CtsHolding != _ctsHolding ||
            _serialPort.DsrHolding != _dsrHolding ||
            _serialPort.DtrEnable != _dtrEnable)
        {
            // This runs on a thread-pool thread of System.Timers.Timer, while the flag is read and
            // cleared on the dispatcher thread. Only this one boolean is shared between them.
            _pinsChanged = true;
        }
    }

    /// <summary>
    /// Falls sich die Pins geändert haben (d.h. wenn der Fußschalter betätigt wurde)
    /// und der letzte Tritt auch länger als die Mindestzeit her ist, dann darf
    /// sich die Software wieder triggern.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TriggerIfPinsChanged(object sender, EventArgs e)
    {
        if (_pinsChanged)
        {
            // Falls er schonmal getriggert wurde in der letzen Iteration, dann für diese Iteration ignorieren und die Variable wieder auf false setzen
            if (_triggeredLastTime)
            {
                _triggeredLastTime = false;
            }
            else
            {
                _triggeredLastTime = true;

                // Ereignis auslösen, wenn sich die Werte geändert haben
                TriggeredEvent?.Invoke(this, EventArgs.Empty);
                _logger?.Info("Aufnahme durch Fußschalter ausgelöst");
            }
        }
        else
        {
            _triggeredLastTime = false;
        }

        // The flag is cleared on every tick, including the one skipped after a trigger, so a press
        // seen during the blocked tick is dropped and not kept for later.
        _pinsChanged = false;
    }
}
