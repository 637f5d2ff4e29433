namespace x.common.WPF.Controls.CollapsibleTable
{
    using System.Windows.Media;
    using x.common.WPF.Tools.Internal;

    ///<summary>
    /// Definition of a graph.
    /// </summary>
    public class GraphDefinition
    {   
        /// <summary>
        /// Path of the member holding the data value.
        /// </summary>
        public string ValueMemberPath { get; set; }

        /// <summary>
        /// True to show the data points.
        /// </summary>
        public bool ShowDataPoint { get; set; }

        /// <summary>
        /// True to show the values as horizontal lines.
        /// </summary>        
        public bool ShowAsHorizontalLines { get; set; }

        /// <summary>
        /// Brush of the graph line.
        /// </summary>
        public Brush LineBrush { get; set; }

        /// <summary>
        /// Brush of the data points.
        /// </summary>
        public Brush DataPointBrush { get; set; }

        /// <summary>
        /// Brush of the arrows.
        /// </summary>        
        public Brush ArrowBrush { get; set; }
      
        /// <summary>
        /// The value is read from the item through ValueMemberPath; the accessor falls back to null
        /// when it gets no value, and a null value gives no point for that item.
        /// </summary>
        internal double? GetDataValue(object item)
        {
            return _dataValueAccessor.GetPropertyValue<double?>(item, ValueMemberPath, default(double?));            
        }

        /// <summary>
        /// One accessor per definition, shared across all items read with this definition's path.
        /// </summary>
        private readonly PropertyValueAccessor _dataValueAccessor = new PropertyValueAccessor();
    }
}
