/*
 * Detects when the mouse pointer settles over this decorator's content and reports when it leaves
 * again. Preview mouse moves start a 25 ms dispatcher timer and record when the pointer first
 * moved and when it last moved noticeably. Each tick sets the read-only IsMouseConstantlyOver and
 * raises MouseRestingEnter once the pointer has been still long enough or tracking has run long
 * enough. A real mouse leave, or SimulateLeave, stops the timer; if resting had been reached, it
 * passes clearing the flag and raising MouseLeaveAfterResting through DeferWhilePopupsAreOpen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls
{
#pragma warning disable CA1303 // Do not pass literals as localized parameters
  public class MouseRestingDecorator : Decorator
  {
    #region constructor

    public MouseRestingDecorator ()
    {
      _restingTimer = new DispatcherTimer();
      _restingTimer.Interval = TimeSpan.FromMilliseconds (25.0);
      _restingTimer.IsEnabled = false;
      _restingTimer.Tag = "RestingTimer";
      _restingTimer.Tick += OnRestingTimerTick;
    }

    #endregion

    #region properties

    public bool IsMouseConstantlyOver
    {
      get { return (bool) GetValue (IsMouseConstantlyOverProperty); }
      private set { SetValue (_isMouseConstantlyOverPropertyKey, value); }
    }

    #endregion

    #region events

    public event MouseEventHandler? MouseRestingEnter;
    public event MouseEventHandler? MouseLeaveAfterResting;

    #endregion

    #region methods

    private void OnRestingTimerTick (Object sender, EventArgs e)
    {
      var now = DateTime.Now;
      // Either limit ends tracking. If moves stop at 200 ms, the tick at 275 ms sees 75 ms without
      // movement, which is over 50 ms, so resting is reached. Constant motion still reaches
      // resting once 1000 ms have passed since the first move.
      if (now - _timeLastMouseMovement > _restingTimeSpan || now - _timeFirstMouseMovement > _totalTimeSpan)
      {
        // The plain field gates OnPreviewMouseMove, so moves are ignored while resting until a
        // leave clears it.
        _isMouseConstantlyOver = true;
        IsMouseConstantlyOver = true;
        MouseRestingEnter?.Invoke (this, new MouseEventArgs (Mouse.PrimaryDevice, 0));

        _restingTimer.Stop();
        _isTimerRunning = false;
      }
    }

    protected override void OnPreviewMouseMove (MouseEventArgs e)
    {
      if (!_isMouseConstantlyOver)
      {
        Point mousePos = e.GetPosition (this);
        bool isIgnoring = false;
        if (_ignoreRestingAtPosition != null)
        {
          double deltaX = mousePos.X - _ignoreRestingAtPosition.Value.X;
          double deltaY = mousePos.Y - _ignoreRestingAtPosition.Value.Y;
          // This compares squared distances, so the radius is 5 units. An offset of (3,4) gives 25
          // and is still ignored.
          if ((deltaX * deltaX + deltaY * deltaY) <= 25.0)
          {
            isIgnoring = true;
          }
        }

        if (isIgnoring)
        {
          if (_isTimerRunning)
          {
            _restingTimer.Stop();
            _isTimerRunning = false;
          }
        }
        else
        {
          // Moving out of the ignore zone drops it, so a later return to that spot counts
          // normally.
          _ignoreRestingAtPosition = null;
          if (!_isTimerRunning)
          {
            // Starting a new tracking run resets the anchor point and both timestamps.
            _lastMousePos = mousePos;
            _timeFirstMouseMovement = DateTime.Now;
            _timeLastMouseMovement = DateTime.Now;
            _isTimerRunning = true;
            _restingTimer.Start();
          }
          double deltaX = mousePos.X - _lastMousePos.X;
          double deltaY = mousePos.Y - _lastMousePos.Y;
          // Jitter within 5 units of the anchor neither moves the anchor nor restarts the 50 ms
          // stillness clock.
          if (deltaX * deltaX + deltaY * deltaY > 25.0)
          {
            _lastMousePos = mousePos;
            _timeLastMouseMovement = DateTime.Now;
          }
        }
      }
    }

    protected override void OnMouseLeave (MouseEventArgs e)
    {
      base.OnMouseLeave (e);
      HandleMouseLeave (e.MouseDevice, e.Timestamp);
    }

    /// <summary>
    /// Stopping the timer first keeps a pending tick from raising MouseRestingEnter after the
    /// pointer has gone.
    /// </summary>
    void HandleMouseLeave (MouseDevice mouseDevice, Int32 timestamp)
    {
      if (_isTimerRunning)
      {
        _restingTimer.Stop();
        _isTimerRunning = false;
      }

      if (_isMouseConstantlyOver)
      {
        CloseIfNoPopupIsOpen (mouseDevice, timestamp);
      }
    }

    public void SimulateLeave()
    {
      // Uses the primary mouse and timestamp 0, since no real input event exists here.
      HandleMouseLeave (Mouse.PrimaryDevice, 0);
    }

    void CloseIfNoPopupIsOpen (MouseDevice mouseDevice, Int32 timestamp)
    {
      this.DeferWhilePopupsAreOpen (
        () =>
        {
          _isMouseConstantlyOver = false;
          IsMouseConstantlyOver = false;
          MouseLeaveAfterResting?.Invoke (this, new MouseEventArgs (mouseDevice, timestamp));
        });
    }

    public void IgnoreRestingAtCurrentMousePosition()
    {
      // The position is taken relative to this decorator, in the same coordinates that
      // OnPreviewMouseMove compares against.
      _ignoreRestingAtPosition = Mouse.GetPosition (this);
    }

    #endregion

    #region fields

    static readonly DependencyPropertyKey _isMouseConstantlyOverPropertyKey =
      DependencyProperty.RegisterReadOnly ("IsMouseConstantlyOver", typeof (Boolean), typeof (MouseRestingDecorator),
        new PropertyMetadata(false));

    public static readonly DependencyProperty IsMouseConstantlyOverProperty = _isMouseConstantlyOverPropertyKey.DependencyProperty;

    /// <summary>
    /// The stillness needed before the pointer counts as resting.
    /// </summary>
    static readonly TimeSpan _restingTimeSpan = TimeSpan.FromMilliseconds (50.0);
    /// <summary>
    /// The cap measured from the first movement, after which resting is reported even while the
    /// pointer keeps moving.
    /// </summary>
    static readonly TimeSpan _totalTimeSpan = TimeSpan.FromMilliseconds (1000.0);
    Boolean _isMouseConstantlyOver = false;

    Boolean _isTimerRunning = false;
    DateTime _timeFirstMouseMovement;
    DateTime _timeLastMouseMovement;
    readonly DispatcherTimer _restingTimer;
    Point _lastMousePos;
    Point? _ignoreRestingAtPosition;

    #endregion
  }
}
#pragma warning restore CA1303 // Do not pass literals as localized parameters
