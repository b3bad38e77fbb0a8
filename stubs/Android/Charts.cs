// Stand-in for MPAndroidChart (MikePhil.Charting.*) and Microcharts (+ Microcharts.Droid): charts keep their data sets,
// entries, axes and legend so the device can print them, and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Formatter;
using MikePhil.Charting.Interfaces.Datasets;
using SkiaSharp;

namespace MikePhil.Charting.Charts
{
    public abstract class Chart : ViewGroup
    {
        protected Chart() { }
        protected Chart(Context context) : base(context) { }
        ChartData data;
        public ChartData Data { get => data; set { data = value; Highlighted = null; } }
        public Description Description { get; set; } = new Description();
        public Legend Legend { get; } = new Legend();
        public bool TouchEnabled { get; private set; } = true;
        public string NoDataText { get; set; } = "No chart data available.";
        public float ExtraTopOffset { get; set; }
        public float ExtraBottomOffset { get; set; }
        public float ExtraLeftOffset { get; set; }
        public float ExtraRightOffset { get; set; }
        public Highlight.Highlight[] Highlighted { get; private set; }
        public void SetTouchEnabled(bool enabled) => TouchEnabled = enabled;
        public void SetNoDataText(string text) => NoDataText = text;
        public void SetExtraOffsets(float left, float top, float right, float bottom) { ExtraLeftOffset = left; ExtraTopOffset = top; ExtraRightOffset = right; ExtraBottomOffset = bottom; }
        public void HighlightValues(Highlight.Highlight[] highs) => Highlighted = highs;
        /// <summary>
        /// These do nothing here, since nothing is drawn; in MPAndroidChart NotifyDataSetChanged
        /// recomputes axis ranges and offsets from the new data.
        /// </summary>
        public void NotifyDataSetChanged() { }
        public void AnimateX(int ms) { }
        public void AnimateY(int ms) { }
        public void Clear() => Data = null;
        public override string ToString() => data?.ToString() ?? NoDataText;
    }

    public abstract class Chart<T> : Chart where T : ChartData
    {
        protected Chart() { }
        protected Chart(Context context) : base(context) { }
        public new T Data { get => (T)base.Data; set => base.Data = value; }
    }

    public abstract class BarLineChartBase<T> : Chart<T> where T : ChartData
    {
        protected BarLineChartBase() { }
        protected BarLineChartBase(Context context) : base(context) { }
        public XAxis XAxis { get; } = new XAxis();
        public YAxis AxisLeft { get; } = new YAxis();
        public YAxis AxisRight { get; } = new YAxis();
        public bool PinchZoom { get; private set; }
        public bool ScaleEnabled { get; private set; } = true;
        public void SetPinchZoom(bool enabled) => PinchZoom = enabled;
        public void SetScaleEnabled(bool enabled) => ScaleEnabled = enabled;
        /// <summary>
        /// Ignored here; in MPAndroidChart this turns drawing of the grid background on or off.
        /// </summary>
        public void SetDrawGridBackground(bool enabled) { }
        public override string ToString() => Data == null ? NoDataText
            : string.Join("; ", Data.DataSets.Select(s => s.Label + ": " + string.Join(", ", s.Values.Select(e => XAxis.Label(e.X) + "=" + e.Y))));
    }

    public class BarChart : BarLineChartBase<BarData>, Interfaces.DataProvider.IBarDataProvider
    {
        public BarChart() { }
        public BarChart(Context context) : base(context) { }
        public BarData BarData => Data;
        public bool DrawValueAboveBar { get; private set; } = true;
        public bool FitBars { get; set; }
        public void SetDrawValueAboveBar(bool enabled) => DrawValueAboveBar = enabled;
        public void SetFitBars(bool enabled) => FitBars = enabled;
        public void GroupBars(float fromX, float groupSpace, float barSpace) => Data?.GroupBars(fromX, groupSpace, barSpace);
    }

    public class HorizontalBarChart : BarChart { public HorizontalBarChart() { } public HorizontalBarChart(Context context) : base(context) { } }

    public class LineChart : BarLineChartBase<LineData> { public LineChart() { } public LineChart(Context context) : base(context) { } }

    public class PieChart : Chart<PieData>
    {
        public PieChart() { }
        public PieChart(Context context) : base(context) { }
        public string CenterText { get; set; }
        public float CenterTextSize { get; private set; }
        public bool UsePercentValues { get; private set; }
        public bool DrawEntryLabels { get; private set; } = true;
        public bool DrawHoleEnabled { get; set; } = true;
        public float HoleRadius { get; set; } = 50;
        public float TransparentCircleRadius { get; set; } = 55;
        public void SetCenterTextSize(float size) => CenterTextSize = size;
        public void SetUsePercentValues(bool enabled) => UsePercentValues = enabled;
        public void SetDrawEntryLabels(bool enabled) => DrawEntryLabels = enabled;
        public override string ToString()
        {
            if (Data == null) return NoDataText;
            var s = Data.DataSets.FirstOrDefault();
            float total = s?.Values.Sum(e => e.Y) ?? 0;
            var slices = s?.Values.Select(e => (e as PieEntry)?.Label + "=" + (UsePercentValues && total > 0 ? (e.Y / total * 100).ToString("0.#") + "%" : e.Y.ToString()));
            return (CenterText == null ? "" : "[" + CenterText + "] ") + string.Join(", ", slices ?? Enumerable.Empty<string>());
        }
    }
}

namespace MikePhil.Charting.Components
{
    public abstract class ComponentBase : Java.Lang.Object
    {
        public bool Enabled { get; set; } = true;
        public float TextSize { get; set; } = 10;
        public int TextColor { get; set; } = -16777216;
        public float XOffset { get; set; } = 5;
        public float YOffset { get; set; } = 5;
    }

    public class Description : ComponentBase { public string Text { get; set; } = "Description Label"; }

    public class Legend : ComponentBase
    {
        public LegendOrientation Orientation { get; set; }
        public LegendHorizontalAlignment HorizontalAlignment { get; set; }
        public LegendVerticalAlignment VerticalAlignment { get; set; } = LegendVerticalAlignment.Bottom;
        public float XEntrySpace { get; set; } = 6;
        public float YEntrySpace { get; set; }
        public float StackSpace { get; set; } = 3;
        public float FormSize { get; set; } = 8;
        public bool WordWrapEnabled { get; set; }
        public bool DrawInside { get; private set; }
        public void SetDrawInside(bool value) => DrawInside = value;
        public enum LegendOrientation { Horizontal, Vertical }
        public enum LegendHorizontalAlignment { Left, Center, Right }
        public enum LegendVerticalAlignment { Top, Center, Bottom }
    }

    public abstract class AxisBase : ComponentBase
    {
        public ValueFormatter ValueFormatter { get; set; }
        public int LabelCount { get; set; } = 6;
        public float Granularity { get; set; } = 1;
        public float? AxisMinimum { get; set; }
        public float? AxisMaximum { get; set; }
        public bool DrawGridLines { get; private set; } = true;
        public bool DrawLabels { get; private set; } = true;
        public void SetDrawGridLines(bool enabled) => DrawGridLines = enabled;
        public void SetDrawLabels(bool enabled) => DrawLabels = enabled;
        /// <summary>
        /// The force flag is ignored; in MPAndroidChart true makes the axis draw exactly count
        /// labels, evenly spaced.
        /// </summary>
        public void SetLabelCount(int count, bool force) => LabelCount = count;
        /// The label this axis shows at a value, through its formatter.
        public string Label(float value) => ValueFormatter?.GetAxisLabel(value, this) ?? value.ToString();
    }

    public class XAxis : AxisBase
    {
        public XAxisPosition Position { get; set; }
        public float LabelRotationAngle { get; set; }
        public enum XAxisPosition { Top, Bottom, BothSided, TopInside, BottomInside }
    }

    public class YAxis : AxisBase { }
}

namespace MikePhil.Charting.Data
{
    public class Entry : Java.Lang.Object
    {
        public Entry() { }
        public Entry(float x, float y) { X = x; Y = y; }
        public Entry(float x, float y, Java.Lang.Object data) : this(x, y) { Data = data; }
        public float X { get; set; }
        public float Y { get; set; }
        public Java.Lang.Object Data { get; set; }
        public override string ToString() => "Entry, x: " + X + " y: " + Y;
    }

    public class BarEntry : Entry { public BarEntry(float x, float y) : base(x, y) { } public BarEntry(float x, float y, Java.Lang.Object data) : base(x, y, data) { } }

    public class PieEntry : Entry
    {
        public PieEntry(float value) : base(0, value) { }
        public PieEntry(float value, string label) : base(0, value) { Label = label; }
        public string Label { get; set; }
        public float Value { get => Y; set => Y = value; }
    }

    public abstract class DataSet<T> : Java.Lang.Object, IDataSet where T : Entry
    {
        protected DataSet(IList<T> entries, string label) { Entries = entries ?? new List<T>(); Label = label; }
        public IList<T> Entries { get; }
        public IEnumerable<Entry> Values => Entries;
        public string Label { get; set; }
        public List<int> Colors { get; } = new List<int> { -7217967 };
        public int Color { get => Colors[0]; set { Colors.Clear(); Colors.Add(value); } }
        public bool DrawValues { get; private set; } = true;
        public float ValueTextSize { get; set; } = 17;
        public int ValueTextColor { get; set; } = -16777216;
        public ValueFormatter ValueFormatter { get; set; }
        public bool Visible { get; set; } = true;
        public bool HighlightEnabled { get; set; } = true;
        public int EntryCount => Entries.Count;
        public T GetEntryForIndex(int index) => Entries[index];
        public void AddEntry(T e) => Entries.Add(e);
        public void SetColor(int color) => Color = color;
        public void SetColors(params int[] colors) { Colors.Clear(); Colors.AddRange(colors); }
        public void SetDrawValues(bool enabled) => DrawValues = enabled;
        public override string ToString() => Label + ": " + string.Join(", ", Entries.Select(e => e.X + "=" + e.Y));
    }

    public class BarDataSet : DataSet<BarEntry>, IBarDataSet { public BarDataSet(IList<BarEntry> entries, string label) : base(entries, label) { } }

    public class LineDataSet : DataSet<Entry>, ILineDataSet
    {
        public LineDataSet(IList<Entry> entries, string label) : base(entries, label) { }
        public List<int> CircleColors { get; } = new List<int>();
        public float LineWidth { get; set; } = 1;
        public float CircleRadius { get; set; } = 4;
        public bool DrawCircles { get; private set; } = true;
        public void SetCircleColor(int color) { CircleColors.Clear(); CircleColors.Add(color); }
        public void SetDrawCircles(bool enabled) => DrawCircles = enabled;
    }

    public class PieDataSet : DataSet<PieEntry>, IPieDataSet
    {
        public PieDataSet(IList<PieEntry> entries, string label) : base(entries, label) { }
        public float SliceSpace { get; set; }
        public float SelectionShift { get; set; } = 18;
    }

    public abstract class ChartData : Java.Lang.Object, Interfaces.IChartData
    {
        public abstract IEnumerable<IDataSet> DataSets { get; }
        public int DataSetCount => DataSets.Count();
        public int EntryCount => DataSets.Sum(s => s.EntryCount);
        public void SetDrawValues(bool enabled) { foreach (var s in DataSets) s.SetDrawValues(enabled); }
        public void SetValueTextSize(float size) { foreach (var s in DataSets) s.ValueTextSize = size; }
        public void SetValueTextColor(int color) { foreach (var s in DataSets) s.ValueTextColor = color; }
        public void SetValueFormatter(ValueFormatter f) { foreach (var s in DataSets) s.ValueFormatter = f; }
        public override string ToString() => string.Join("; ", DataSets);
    }

    public abstract class ChartData<T> : ChartData where T : IDataSet
    {
        protected ChartData(params T[] sets) { Sets.AddRange(sets ?? new T[0]); }
        public List<T> Sets { get; } = new List<T>();
        public override IEnumerable<IDataSet> DataSets => Sets.Cast<IDataSet>();
        public void AddDataSet(T set) => Sets.Add(set);
        public T GetDataSetByIndex(int index) => Sets[index];
        public void ClearValues() => Sets.Clear();
    }

    public class BarData : ChartData<IBarDataSet>
    {
        public BarData(params IBarDataSet[] sets) : base(sets) { }
        public float BarWidth { get; set; } = 0.85f;
        /// <summary>
        /// GroupBars leaves every entry as it is, whereas MPAndroidChart moves each entry's x so
        /// that the data sets' bars sit side by side in groups starting at fromX.
        /// </summary>
        public void GroupBars(float fromX, float groupSpace, float barSpace) { }
    }

    public class LineData : ChartData<ILineDataSet> { public LineData(params ILineDataSet[] sets) : base(sets) { } }

    public class PieData : ChartData<IPieDataSet>
    {
        public PieData(params IPieDataSet[] sets) : base(sets) { }
        public IPieDataSet DataSet { get => Sets.FirstOrDefault(); set { Sets.Clear(); Sets.Add(value); } }
    }
}

namespace MikePhil.Charting.Data.Interfaces { public interface IChartData { int DataSetCount { get; } int EntryCount { get; } } }

namespace MikePhil.Charting.Interfaces.Datasets
{
    public interface IDataSet
    {
        string Label { get; }
        int EntryCount { get; }
        IEnumerable<Entry> Values { get; }
        float ValueTextSize { get; set; }
        int ValueTextColor { get; set; }
        ValueFormatter ValueFormatter { get; set; }
        void SetDrawValues(bool enabled);
    }
    public interface IBarDataSet : IDataSet { }
    public interface ILineDataSet : IDataSet { }
    public interface IPieDataSet : IDataSet { }
}

namespace MikePhil.Charting.Interfaces.DataProvider { public interface IBarDataProvider { BarData BarData { get; } } }

namespace MikePhil.Charting.Formatter
{
    public abstract class ValueFormatter : Java.Lang.Object
    {
        public virtual string GetFormattedValue(float value) => value.ToString();
        public virtual string GetAxisLabel(float value, AxisBase axis) => GetFormattedValue(value);
        public virtual string GetPointLabel(Entry entry) => GetFormattedValue(entry.Y);
        public virtual string GetBarLabel(BarEntry entry) => GetFormattedValue(entry.Y);
        public virtual string GetPieLabel(float value, PieEntry entry) => GetFormattedValue(value);
    }

    public class PercentFormatter : ValueFormatter
    {
        public PercentFormatter() { }
        /// <summary>
        /// The chart argument is ignored.
        /// </summary>
        public PercentFormatter(Charts.PieChart chart) { }
        public override string GetFormattedValue(float value) => value.ToString("#,##0.0") + " %";
    }
}

namespace MikePhil.Charting.Highlight
{
    public class Highlight : Java.Lang.Object
    {
        public Highlight(float x, float y, int dataSetIndex) { X = x; Y = y; DataSetIndex = dataSetIndex; }
        public Highlight(float x, int dataSetIndex, int stackIndex) : this(x, float.NaN, dataSetIndex) { StackIndex = stackIndex; }
        public float X { get; }
        public float Y { get; }
        public int DataSetIndex { get; }
        public int StackIndex { get; } = -1;
    }
}

namespace MikePhil.Charting.Util
{
    public static class ColorTemplate
    {
        public static readonly int[] MaterialColors = { Rgb("#2ecc71"), Rgb("#f1c40f"), Rgb("#e74c3c"), Rgb("#3498db") };
        public static int Rgb(string hex) => unchecked((int)(0xFF000000 | Convert.ToUInt32(hex.TrimStart('#'), 16)));
    }
}

namespace MikePhil.Charting.Utils { public class MPPointF : Java.Lang.Object { public float X, Y; public MPPointF(float x, float y) { X = x; Y = y; } } }

namespace Microcharts
{
    public enum Orientation { Horizontal, Vertical }

    public class Entry
    {
        public Entry(float value) { Value = value; }
        public float Value { get; }
        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public SKColor Color { get; set; } = SKColors.Black;
        public SKColor TextColor { get; set; } = SKColors.Gray;
        public SKColor ValueLabelColor { get; set; }
    }

    public abstract class Chart
    {
        public IEnumerable<Entry> Entries { get; set; } = Enumerable.Empty<Entry>();
        public float LabelTextSize { get; set; } = 16;
        public SKColor BackgroundColor { get; set; } = SKColors.White;
        public SKColor LabelColor { get; set; } = SKColors.Gray;
        public float Margin { get; set; } = 20;
        public bool IsAnimated { get; set; } = true;
        public TimeSpan AnimationDuration { get; set; } = TimeSpan.FromSeconds(1);
        public float? MinValue { get; set; }
        public float? MaxValue { get; set; }
        public override string ToString() => GetType().Name + ": " + string.Join(", ", Entries.Select(e => (e.Label ?? "") + "=" + (e.ValueLabel ?? e.Value.ToString())));
    }

    public class PointChart : Chart
    {
        public Orientation LabelOrientation { get; set; } = Orientation.Vertical;
        public Orientation ValueLabelOrientation { get; set; } = Orientation.Vertical;
        public float PointSize { get; set; } = 14;
    }

    public class BarChart : PointChart { public byte BarAreaAlpha { get; set; } = 32; }
    public class LineChart : PointChart { public float LineSize { get; set; } = 3; }
}

namespace Microcharts.Droid
{
    public class ChartView : View
    {
        public ChartView() { }
        public ChartView(Context context) : base(context) { }
        public Chart Chart { get; set; }
        public override string ToString() => Chart?.ToString() ?? "";
    }

    public static class Resource { public static class String { public static int library_name; } }
}
