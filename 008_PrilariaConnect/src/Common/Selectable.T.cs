/*
 * Pairs an item with a display name and a selection flag; if no name is given, the item's
 * ToString() result is used.
 */
namespace Prilaria.Connect.Common
{
    public class Selectable<T>
    {
        public string Displayname { get; set; }

        public T Item { get; set; }

        public bool IsSelected { get; set; }

        public Selectable(T item, string displayname)
        {
            this.Item = item;
            this.Displayname = displayname;
        }

        public Selectable(T item) : this(item, item.ToString())
        {
        }
    }
}
