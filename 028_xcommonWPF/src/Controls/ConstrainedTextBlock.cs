/*
 * Shows a string or a set of inlines in a space-limited template TextBlock and detects when the
 * text does not fit. A hidden measuring TextBlock holds the same content, and each size change of
 * either block compares their heights. When the shown block is shorter, a "more" link panel and a
 * full-text tooltip appear. Clicking the link runs MoreCommand if set, otherwise opens a dialog
 * with the full text. Content reaches the template parts only after OnApplyTemplate has stored
 * them; earlier property changes are replayed there.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using x.common.WPF.Controls.Automation;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls
{
  [TemplatePart(Name = "PART_TextBlock", Type = typeof (TextBlock))]
  [TemplatePart(Name = "PART_MeasureTextBlock", Type = typeof (TextBlock))]
  [TemplatePart(Name = "PART_HyperlinkButton", Type = typeof (HyperlinkButton))]
  [TemplatePart(Name = "PART_LinkPanel", Type = typeof (Border))]
  public class ConstrainedTextBlock : Control
  {
    /// <summary>
    /// Has no change callback because Text reaches the template blocks through the Binding to
    /// "Text" set in UpdateInlinesFromInlineSource.
    /// </summary>
    public static readonly DependencyProperty TextProperty =
      DependencyProperty.Register(nameof (Text), typeof (string), typeof (ConstrainedTextBlock),
        new UIPropertyMetadata((PropertyChangedCallback) null));

    /// <summary>
    /// When non-null, the inlines replace Text in all three blocks; setting it back to null
    /// restores the Text binding.
    /// </summary>
    public static readonly DependencyProperty InlineSourceProperty = DependencyProperty.Register("InlineSource",
      typeof (IEnumerable<Inline>), typeof (ConstrainedTextBlock),
      new UIPropertyMetadata(null, new PropertyChangedCallback(InlineSourceChanged)));

    public static readonly DependencyProperty WindowMessageProperty = DependencyProperty.Register(nameof (WindowMessage),
      typeof (string), typeof (ConstrainedTextBlock), new UIPropertyMetadata(string.Empty));

    public static readonly DependencyProperty WindowTitleProperty = DependencyProperty.Register(nameof (WindowTitle),
      typeof (string), typeof (ConstrainedTextBlock),
      new UIPropertyMetadata("Vollständiger Text"));

    public static readonly DependencyProperty WindowDefaultWidthProperty =
      DependencyProperty.Register(nameof (WindowDefaultWidth), typeof (double), typeof (ConstrainedTextBlock),
        new PropertyMetadata(900.0));

    public static readonly DependencyProperty WindowAutomationIdProperty = DependencyProperty.Register(
      nameof (WindowAutomationId), typeof (string), typeof (ConstrainedTextBlock),
      new PropertyMetadata("CompleteTextWindow"));

    /// <summary>
    /// Null by default, and passed unchanged to the dialog.
    /// </summary>
    public static readonly DependencyProperty WindowMaxWidthProperty = DependencyProperty.Register(
      nameof (WindowMaxWidth), typeof (double?), typeof (ConstrainedTextBlock), new PropertyMetadata((PropertyChangedCallback) null));

    public static readonly DependencyProperty IsHyphenationEnabledProperty = DependencyProperty.Register(
      nameof (IsHyphenationEnabled), typeof (bool), typeof (ConstrainedTextBlock),
      new UIPropertyMetadata(false));

    public static readonly DependencyProperty MoreCommandProperty = DependencyProperty.Register(
      nameof (MoreCommand), typeof (ICommand), typeof (ConstrainedTextBlock),
      new UIPropertyMetadata((object) null));

    /// <summary>
    /// Forces the link panel to stay visible even when the text fits, and adds a trailing "
    /// mehr..." run to both template blocks when InlineSource is used.
    /// </summary>
    public static readonly DependencyProperty HasToShowAlwaysMoreLinkProperty = DependencyProperty.Register(
      nameof (HasToShowAlwaysMoreLink), typeof (bool), typeof (ConstrainedTextBlock), new PropertyMetadata(false,
        new PropertyChangedCallback(HasToShowAlwaysMoreLinkChanged)));

    /// <summary>
    /// Toggling this re-runs the fit check so the tooltip and the link's own tooltip switch at
    /// once.
    /// </summary>
    public static readonly DependencyProperty HasToolTipProperty = DependencyProperty.Register(nameof (HasToolTip),
      typeof (bool), typeof (ConstrainedTextBlock), new PropertyMetadata(true,
        (o, e) => ((ConstrainedTextBlock) o).UpdateLinkAndToolTip()));

    private AutomationValueTextBlock _textBlock;
    private TextBlock _measureTextBlock;
    private HyperlinkButton _hyperlinkButton;
    private Border _linkPanel;
    /// <summary>
    /// Taken from the template part named "PART_LinkBackground"; UpdateLinkAndToolTip does nothing
    /// while this or any of three other parts is missing.
    /// </summary>
    private Border _linkBackground;
    /// <summary>
    /// Cached tooltip content; null means no tooltip has been built yet, or it was discarded
    /// because the text fits or HasToolTip is off.
    /// </summary>
    private TextBlock _tipBlock;

    static ConstrainedTextBlock() => DefaultStyleKeyProperty.OverrideMetadata(typeof (ConstrainedTextBlock),
      new FrameworkPropertyMetadata(typeof (ConstrainedTextBlock)));

    public string Text
    {
      get => (string) this.GetValue(ConstrainedTextBlock.TextProperty);
      set => this.SetValue(ConstrainedTextBlock.TextProperty, value);
    }

    public IEnumerable<Inline> InlineSource
    {
      get => (IEnumerable<Inline>) this.GetValue(ConstrainedTextBlock.InlineSourceProperty);
      set => this.SetValue(ConstrainedTextBlock.InlineSourceProperty, value);
    }

    public string WindowMessage
    {
      get => (string) this.GetValue(ConstrainedTextBlock.WindowMessageProperty);
      set => this.SetValue(ConstrainedTextBlock.WindowMessageProperty, value);
    }

    public string WindowTitle
    {
      get => (string) this.GetValue(ConstrainedTextBlock.WindowTitleProperty);
      set => this.SetValue(ConstrainedTextBlock.WindowTitleProperty, value);
    }

    public double WindowDefaultWidth
    {
      get => (double) this.GetValue(ConstrainedTextBlock.WindowDefaultWidthProperty);
      set => this.SetValue(ConstrainedTextBlock.WindowDefaultWidthProperty, value);
    }

    public string WindowAutomationId
    {
      get => (string) this.GetValue(ConstrainedTextBlock.WindowAutomationIdProperty);
      set => this.SetValue(ConstrainedTextBlock.WindowAutomationIdProperty, value);
    }

    public double? WindowMaxWidth
    {
      get => (double?) this.GetValue(ConstrainedTextBlock.WindowMaxWidthProperty);
      set => this.SetValue(ConstrainedTextBlock.WindowMaxWidthProperty, value);
    }

    public bool IsHyphenationEnabled
    {
      get => (bool) this.GetValue(ConstrainedTextBlock.IsHyphenationEnabledProperty);
      set => this.SetValue(ConstrainedTextBlock.IsHyphenationEnabledProperty, value);
    }

    public ICommand MoreCommand
    {
      get => (ICommand) this.GetValue(ConstrainedTextBlock.MoreCommandProperty);
      set => this.SetValue(ConstrainedTextBlock.MoreCommandProperty, value);
    }

    public bool HasToShowAlwaysMoreLink
    {
      get => (bool) this.GetValue(ConstrainedTextBlock.HasToShowAlwaysMoreLinkProperty);
      set => this.SetValue(ConstrainedTextBlock.HasToShowAlwaysMoreLinkProperty, value);
    }

    public bool HasToolTip
    {
      get => (bool) this.GetValue(ConstrainedTextBlock.HasToolTipProperty);
      set => this.SetValue(ConstrainedTextBlock.HasToolTipProperty, value);
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Part lookups use "as", so a template without a part, or with one of another type, leaves
      // that field null.
      this._textBlock = this.GetTemplateChild("PART_TextBlock") as AutomationValueTextBlock;
      this._measureTextBlock = this.GetTemplateChild("PART_MeasureTextBlock") as TextBlock;
      this._hyperlinkButton = this.GetTemplateChild("PART_HyperlinkButton") as HyperlinkButton;
      this._linkPanel = this.GetTemplateChild("PART_LinkPanel") as Border;
      this._linkBackground = this.GetTemplateChild("PART_LinkBackground") as Border;
      // Both blocks raise SizeChanged, so either a layout change of the visible block or new
      // measured content triggers the fit check.
      if (this._measureTextBlock != null)
        this._measureTextBlock.SizeChanged += new SizeChangedEventHandler(this.TextBlockSizeChanged);
      if (this._textBlock != null)
        this._textBlock.SizeChanged += new SizeChangedEventHandler(this.TextBlockSizeChanged);
      // InlineSourceChanged may have fired before the template existed, when the block fields were
      // still null, so the inlines are loaded here.
      if (this.InlineSource != null)
        this.UpdateInlinesFromInlineSource();
      // Without a hyperlink button no click handler is attached, and the link cannot open
      // anything.
      if (this._hyperlinkButton == null)
        return;
      this._hyperlinkButton.Click += new RoutedEventHandler(this.HyperlinkButtonClick);
    }

    private void HyperlinkButtonClick(object sender, RoutedEventArgs e)
    {
      // A set MoreCommand fully replaces the built-in dialog and is executed with a null
      // parameter.
      if (this.MoreCommand != null)
        this.MoreCommand.Execute(null);
      else
        x.common.WPF.Dialogs.TextDisplayDialogInternal.Show(Window.GetWindow(this), this.WindowMessage, this.Text,
          this.WindowTitle, this.InlineSource, this.WindowDefaultWidth, this.WindowMaxWidth, this.WindowAutomationId,
          false);
    }

    private void TextBlockSizeChanged(object sender, SizeChangedEventArgs e) => this.UpdateLinkAndToolTip();

    /// <summary>
    /// Decides from the two block heights whether the content is cut off, then sets link
    /// visibility, tooltip and help text to match.
    /// </summary>
    private void UpdateLinkAndToolTip()
    {
      if (this._textBlock == null || this._measureTextBlock == null || this._linkPanel == null || this._linkBackground == null)
        return;
      // Heights are floored before comparing so sub-pixel differences do not count: 40.2 against
      // 40.7 gives 40 and 40, treated as fitting, while 39.9 against 40.2 gives 39 and 40, treated
      // as cut off.
      if (Math.Floor(this._textBlock.ActualHeight) < Math.Floor(this._measureTextBlock.ActualHeight))
      {
        // With HasToolTip on, the control's own tooltip shows the full text, so the link's tooltip
        // is cleared; with it off, the link gets the hint text instead.
        this._textBlock.UseValueAsHelpText = this.HasToolTip;
        if (this._hyperlinkButton != null)
          this._hyperlinkButton.ToolTip = this.HasToolTip ? null : "Weitere Informationen anzeigen";
        this.SetToolTip();
        this._linkPanel.Visibility = Visibility.Visible;
        this._linkBackground.Visibility = Visibility.Visible;
      }
      else
      {
        // Fitting text needs no full-text tooltip, so the cached tip block is dropped and rebuilt
        // on the next overflow.
        this._textBlock.UseValueAsHelpText = false;
        this.ToolTip = null;
        this._tipBlock = null;
        if (!this.HasToShowAlwaysMoreLink)
        {
          if (this._hyperlinkButton != null)
            this._hyperlinkButton.ToolTip = null;
          this._linkPanel.Visibility = Visibility.Hidden;
          this._linkBackground.Visibility = Visibility.Hidden;
        }
        else
        {
          if (this._hyperlinkButton != null)
            this._hyperlinkButton.ToolTip = "Weitere Informationen anzeigen";
          this._linkPanel.Visibility = Visibility.Visible;
          // The background is shown here only for plain Text; with InlineSource it stays hidden
          // while the link panel remains visible.
          this._linkBackground.Visibility = this.InlineSource == null ? Visibility.Visible : Visibility.Hidden;
        }
      }
    }

    /// <summary>
    /// Builds the tip block once per overflow episode and reuses it, updating only its width on
    /// later calls.
    /// </summary>
    private void SetToolTip()
    {
      if (this.HasToolTip)
      {
        if (this._tipBlock == null)
        {
          this._tipBlock = new TextBlock();
          // Plain text is bound to Text so later edits flow in; inlines come from a CloneInlines
          // call, since a WPF inline can belong to only one TextBlock.
          if (this.InlineSource == null)
            this._tipBlock.SetBinding(TextBlock.TextProperty, new Binding("Text"){Source = this});
          else
            this._tipBlock.Inlines.AddRange(InlineHelper.CloneInlines(this.InlineSource));
          this._tipBlock.TextWrapping = TextWrapping.Wrap;
          this._tipBlock.TextTrimming = TextTrimming.CharacterEllipsis;
          // Caps the tooltip at 300 units of height; longer text wraps and is ended with a
          // character ellipsis.
          this._tipBlock.MaxHeight = 300.0;
          this.ToolTip = this._tipBlock;
        }
        // Follows the visible block's current width on each call, so the tooltip wraps at the same
        // width as the control.
        this._tipBlock.MaxWidth = this._textBlock.ActualWidth;
      }
      else
      {
        this.ToolTip = null;
        this._tipBlock = null;
      }
    }

    private static void HasToShowAlwaysMoreLinkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // With inlines, the trailing "mehr..." run must be added or removed before the fit check;
      // plain Text needs only the check.
      if (((ConstrainedTextBlock) d).InlineSource != null)
        ((ConstrainedTextBlock) d).UpdateInlinesFromInlineSource();
      ((ConstrainedTextBlock) d).UpdateLinkAndToolTip();
    }

    private static void InlineSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ConstrainedTextBlock) d).UpdateInlinesFromInlineSource();

    /// <summary>
    /// Rebuilds the content of the visible, measuring and tooltip blocks from InlineSource, or
    /// rebinds them to Text when it is null; each block whose field is null is skipped.
    /// </summary>
    private void UpdateInlinesFromInlineSource()
    {
      if (this._textBlock != null)
      {
        // The old Text binding is cleared first, because a live binding writing Text would replace
        // the inlines added below.
        BindingOperations.ClearBinding(this._textBlock, TextBlock.TextProperty);
        this._textBlock.Inlines.Clear();
        if (this.InlineSource != null)
        {
          this._textBlock.Inlines.AddRange(InlineHelper.CloneInlines(this.InlineSource));
          // The trailing run is transparent here but visible in the measuring block, so both
          // blocks reserve the same space and their heights stay comparable.
          if (this.HasToShowAlwaysMoreLink)
            this._textBlock.Inlines.Add(new Run("  mehr...")
            {
              Foreground = Brushes.Transparent
            });
        }
        else
          this._textBlock.SetBinding(TextBlock.TextProperty, new Binding("Text"){Source = this});
      }
      if (this._measureTextBlock != null)
      {
        BindingOperations.ClearBinding(this._measureTextBlock, TextBlock.TextProperty);
        this._measureTextBlock.Inlines.Clear();
        if (this.InlineSource != null)
        {
          this._measureTextBlock.Inlines.AddRange(InlineHelper.CloneInlines(this.InlineSource));
          if (this.HasToShowAlwaysMoreLink)
            this._measureTextBlock.Inlines.Add(new Run("  mehr..."));
        }
        else
          this._measureTextBlock.SetBinding(TextBlock.TextProperty, new Binding("Text"){Source = this});
      }
      // The tooltip block exists only while overflow was last detected, and it never gets the
      // trailing run.
      if (this._tipBlock == null)
        return;
      BindingOperations.ClearBinding(this._tipBlock, TextBlock.TextProperty);
      this._tipBlock.Inlines.Clear();
      if (this.InlineSource == null)
      {
        this._tipBlock.SetBinding(TextBlock.TextProperty, new Binding("Text"){Source = this});
        return;
      }
      // A separate CloneInlines call for the tooltip, as the same inline objects cannot also sit
      // in the other blocks.
      this._tipBlock.Inlines.AddRange(InlineHelper.CloneInlines(this.InlineSource));
    }
  }
}
