using System;
using System.Windows;
using System.Windows.Controls;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// Expander mit den Zeitpunkten, die das ExpanderStackPanel zum automatischen Auf- und Zuklappen braucht.
    /// </summary>
    public class AdvancedExpander : Expander
    {
        public static readonly DependencyProperty IsExpandableProperty = DependencyProperty.Register(
            nameof(IsExpandable), typeof(bool), typeof(AdvancedExpander), new PropertyMetadata(true));

        /// <summary>Darf das Panel diesen Expander auf- und zuklappen?</summary>
        public bool IsExpandable
        {
            get { return (bool)GetValue(IsExpandableProperty); }
            set { SetValue(IsExpandableProperty, value); }
        }

        /// <summary>Zuletzt aufgeklappt (jedes Aufklappen setzt ihn; das Panel stellt ihn nach automatischem Aufklappen zurück).</summary>
        public DateTime LastExpandedAt { get; set; }

        public DateTime LastAutomaticallyExpandedAt { get; set; }

        /// <summary>MinValue: vom Panel nie automatisch zugeklappt.</summary>
        public DateTime LastAutomaticallyCollapsedAt { get; set; }

        protected override void OnExpanded()
        {
            LastExpandedAt = DateTime.Now;
            base.OnExpanded();
        }
    }
}
