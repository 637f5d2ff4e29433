using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace x.common.WPF.Tools
{
    /// <summary>
    /// Suchen und Durchlaufen im visuellen Baum.
    /// </summary>
    public static class VisualTreeTools
    {
        private static DependencyObject GetParent(DependencyObject obj)
        {
            if (obj is Visual || obj is Visual3D)
            {
                return VisualTreeHelper.GetParent(obj) ?? (obj as FrameworkElement)?.Parent;
            }
            // Inhalte wie Run/Hyperlink hängen nur im logischen Baum.
            return (obj as FrameworkContentElement)?.Parent ?? LogicalTreeHelper.GetParent(obj);
        }

        /// <summary>
        /// Der nächste Vorfahr vom Typ T (mit includeSelf auch das Objekt selbst), der die Bedingung erfüllt, sonst null.
        /// </summary>
        public static T GetVisualParent<T>(this DependencyObject obj, bool includeSelf, Func<T, bool> condition = null) where T : DependencyObject
        {
            DependencyObject current = includeSelf ? obj : (obj == null ? null : GetParent(obj));
            while (current != null)
            {
                if (current is T found && (condition == null || condition(found)))
                {
                    return found;
                }
                current = GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// Liegt das Element im visuellen Baum unter dem Vorfahren (oder ist es selbst)?
        /// </summary>
        public static bool IsVisualChild<T>(this DependencyObject obj, T ancestor) where T : DependencyObject
        {
            return obj.GetVisualParent<T>(true, a => a == ancestor) != null;
        }

        /// <summary>
        /// Das erste Kind vom Typ T (Breitensuche), sonst null.
        /// </summary>
        public static T GetVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            return parent.FindVisualChild<T>((Func<T, bool>)null);
        }

        /// <summary>
        /// Das erste Nachfahren-Element vom Typ T, das die Bedingung erfüllt (Breitensuche), sonst null.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject parent, Func<T, bool> condition) where T : DependencyObject
        {
            var queue = new System.Collections.Generic.Queue<DependencyObject>();
            queue.Enqueue(parent);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (!(current is Visual || current is Visual3D)) continue;
                int count = VisualTreeHelper.GetChildrenCount(current);
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    if (child is T found && (condition == null || condition(found)))
                    {
                        return found;
                    }
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        /// <summary>
        /// Das erste Nachfahren-Element vom Typ T, dessen Eigenschaft den Wert hat.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject parent, DependencyProperty property, object value) where T : DependencyObject
        {
            return parent.FindVisualChild<T>(c => Equals(c.GetValue(property), value));
        }

        /// <summary>
        /// Ruft die Aktion für jeden Nachfahren vom Typ T auf (Tiefe zuerst, in Baumreihenfolge).
        /// </summary>
        public static void ForEachVisualChild<T>(this DependencyObject parent, Action<T> action) where T : DependencyObject
        {
            if (!(parent is Visual || parent is Visual3D)) return;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    action(found);
                }
                child.ForEachVisualChild(action);
            }
        }
    }
}
