// Stand-in for LiveCharts.Wpf and LiveCharts.Geared (neither is served by NuGet): the chart
// values the launcher keeps, and a chart control that takes them and draws nothing, since a
// chart library is a renderer.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace LiveCharts
{
    public enum Quality
    {
        High,
    }
}

namespace LiveCharts.Geared
{
    /// <summary>
    /// The points of a chart series, in order.
    /// </summary>
    public class GearedValues<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Returns these values. The quality is how they are drawn, and the stand-in chart draws
        /// nothing.
        /// </summary>
        public GearedValues<T> WithQuality(Quality quality)
        {
            return this;
        }
    }
}

namespace LiveCharts.Wpf
{
    /// <summary>
    /// A chart whose Values are bound to a view model's values.
    /// </summary>
    public class CartesianChart : Control
    {
        public static readonly DependencyProperty ValuesProperty =
            DependencyProperty.Register("Values", typeof(IEnumerable), typeof(CartesianChart));

        public IEnumerable Values
        {
            get => (IEnumerable)GetValue(ValuesProperty);
            set => SetValue(ValuesProperty, value);
        }
    }
}
