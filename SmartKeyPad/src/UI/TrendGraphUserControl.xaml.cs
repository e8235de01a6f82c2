/*
 * Draws a live trend chart with SkiaSharp inside a Xamarin.Forms view, taking the samples from the
 * shared TrendViewModel's TrendListStack and picking one series by CurrentTrendValue.
 * MessagingCenter messages call RedrawTrendGraph, which invalidates canvasView on the main thread.
 * OnCanvasViewPaintSurface then runs GetTrendValues, initTrendView, addNewValue and the draw
 * methods in that order. The Y scale is symmetric about zero, so the X axis sits at mid-height.
 * The current canvas, surface size and samples live in fields that the draw methods share, and the
 * trend line is drawn only after an UPDATE_DIAGNOSIS_TREND_PAGE message carries true.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using SmartKeyPad.Model;
using SmartKeyPad.Util;
using SmartKeyPad.ViewModel;
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    public partial class TrendGraphUserControl : ContentView
    {
        #region Instance Varaibles
        /// <summary>
        /// Sorted bounds set by initTrendView on every paint; stepCount is twice the larger
        /// magnitude, so the vertical scale spans -stepCount/2 to +stepCount/2.
        /// </summary>
        private float minValue;
        private float stepCount;
        private float maxValue;
        /// <summary>
        /// Next slot of added to mark; starts at the last index and moves down by one per paint
        /// with data, stopping once it drops below 0.
        /// </summary>
        private int addedCounter;
        /// <summary>
        /// Starts at 1 so that addNewValue skips the first paint entirely and resets it to 0.
        /// </summary>
        private int counter = 1;
        SKPaint axisStrokePaint;
        SKPaint paintForValueText;
        SKPaint graphDashPaint;
        /// <summary>
        /// Set at the start of each paint and read by DrawAxes and DrawTrendLines, so those methods
        /// only have a valid canvas inside OnCanvasViewPaintSurface.
        /// </summary>
        SKImageInfo info;
        SKCanvas canvas;
        SKSurface surface;
        /// <summary>
        /// Samples of the current series; starts as 40 zeros, but addNewValue replaces it with the
        /// array from GetTrendValues, so its length then follows the trend list.
        /// </summary>
        float[] data;
        /// <summary>
        /// Keeps the initial length of 40; a segment between points i and i+1 is drawn only when
        /// both slots are marked.
        /// </summary>
        bool[] added;
        string displayValue = string.Empty;
        /// <summary>
        /// False until an UPDATE_DIAGNOSIS_TREND_PAGE message sets it; while false, only the axes
        /// are painted.
        /// </summary>
        bool isTrendRequired;
        #endregion

        #region Bindable Propertise
        /// <summary>
        /// All properties default to two-way binding; GraphStrokeColorHex holds a hex string that
        /// SKColor.Parse reads in DrawTrendLines.
        /// </summary>
        public static readonly BindableProperty GraphHeaderProperty = BindableProperty.Create("GraphHeader", typeof(string), typeof(TrendGraphUserControl), string.Empty, BindingMode.TwoWay);
        public static readonly BindableProperty TextSizeProperty = BindableProperty.Create("TextSize", typeof(int), typeof(TrendGraphUserControl), 30, BindingMode.TwoWay);
        public static readonly BindableProperty GraphStrokeSizeProperty = BindableProperty.Create("GraphStrokeSize", typeof(int), typeof(TrendGraphUserControl), 1, BindingMode.TwoWay);
        public static readonly BindableProperty GraphStrokeColorHexProperty = BindableProperty.Create("GraphStrokeColorHex", typeof(string), typeof(TrendGraphUserControl), "#33b5e5", BindingMode.TwoWay);
        public static readonly BindableProperty XYStrokeSizeProperty = BindableProperty.Create("XYStrokeSize", typeof(int), typeof(TrendGraphUserControl), 5, BindingMode.TwoWay);
        public static readonly BindableProperty CurrentTrendValueProperty = BindableProperty.Create("CurrentTrendValue", typeof(TrendValueEnum), typeof(TrendGraphUserControl), TrendValueEnum.TREND_VALUE_SPEEDOMETER_SECOND, BindingMode.TwoWay);
        public static readonly BindableProperty XMinLabelProperty = BindableProperty.Create("XMinLabel", typeof(string), typeof(TrendGraphUserControl), string.Empty, BindingMode.TwoWay);
        public static readonly BindableProperty XMaxLabelProperty = BindableProperty.Create("XMaxLabel", typeof(string), typeof(TrendGraphUserControl), string.Empty, BindingMode.TwoWay);
        #endregion

        #region constrcutor
        public TrendGraphUserControl()
        {
            InitializeComponent();
            // With the shared stack cleared, GetTrendValues yields no samples until the stack is
            // filled again, so early paints show only axes.
            TrendViewModel.SharedInstance.TrendListStack = null;
            ManualControlMainViewModel.TrendListStack = null;
            // The 40-slot buffer also fixes the length of added, which DrawTrendLines indexes with
            // the same indices as data.
            data = new float[40];
            added = new bool[data.Length];
            addedCounter = added.Length - 1;
            canvasView.PaintSurface += OnCanvasViewPaintSurface;
            // TextSize and XYStrokeSize are read once here, so values assigned later, for example
            // by SetGraphData, do not change these paints.
            axisStrokePaint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = Color.Black.ToSKColor(),
                StrokeWidth = XYStrokeSize
            };
            paintForValueText = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                MaskFilter = SKMaskFilter.CreateBlur(SKBlurStyle.Inner, .5f),
                StrokeWidth = 1,
                TextSize = TextSize,
                FakeBoldText = true,
                Color = SKColors.Black,
                Typeface = SKTypeface.FromFamilyName("Roboto", SKTypefaceStyle.Normal)
            };
            graphDashPaint = new SKPaint()
            {
                Style = SKPaintStyle.Stroke,
                Color = Color.Black.ToSKColor(),
                StrokeWidth = 2,
                PathEffect = SKPathEffect.CreateDash(new float[] { 10, 10 }, 0)
            };
            // The two messages map to the two RedrawTrendGraph overloads; only the diagnosis
            // message carries the bool that switches the trend line on or off.
            MessagingCenter.Subscribe<TrendViewModel>(this, "UPDATE_TREND_PAGE", RedrawTrendGraph);
            MessagingCenter.Subscribe<TrendViewModel, bool>(this, "UPDATE_DIAGNOSIS_TREND_PAGE", RedrawTrendGraph);
            canvasView.InvalidateSurface();
        }
        #endregion

        #region properties
        public string GraphHeader
        {
            get => (string)GetValue(GraphHeaderProperty);
            // Only this CLR setter copies the value into lblTitle; a change made through SetValue
            // or a binding updates the property without touching the label.
            set
            {
                SetValue(GraphHeaderProperty, value);
                lblTitle.Text = value;
            }
        }

        public int TextSize
        {
            get => (int)GetValue(TextSizeProperty);
            set => SetValue(TextSizeProperty, value);
        }

        public int GraphStrokeSize
        {
            // Reading the stroke size also adds a missing '#' to GraphStrokeColorHex; the color
            // setter itself never does this, and DrawTrendLines parses the color before it reads
            // this size.
            get 
            {
                if (!GraphStrokeColorHex.StartsWith("#", StringComparison.CurrentCultureIgnoreCase))
                {
                    GraphStrokeColorHex = "#" + GraphStrokeColorHex;
                }
                return (int)GetValue(GraphStrokeSizeProperty); 
            }
            set => SetValue(GraphStrokeSizeProperty, value);
        }

        public string GraphStrokeColorHex
        {
            get => (string)GetValue(GraphStrokeColorHexProperty);
            set => SetValue(GraphStrokeColorHexProperty, value);
        }

        public int XYStrokeSize
        {
            get => (int)GetValue(XYStrokeSizeProperty);
            set => SetValue(XYStrokeSizeProperty, value);
        }

        public TrendValueEnum CurrentTrendValue
        {
            get => (TrendValueEnum)GetValue(CurrentTrendValueProperty);
            set => SetValue(CurrentTrendValueProperty, value);
        }

        public string XMinLabel
        {
            get => (string)GetValue(XMinLabelProperty);
            set => SetValue(XMinLabelProperty, value);
        }

        public string XMaxLabel
        {
            get => (string)GetValue(XMaxLabelProperty);
            set => SetValue(XMaxLabelProperty, value);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Orders the bounds and sets stepCount to twice the larger magnitude, keeping zero at the
        /// centre of the scale. Example: ymin -150 and ymax 100 give stepCount 300, so values from
        /// -150 to 150 fit; ymin 20 and ymax 80 give 160.
        /// </summary>
        private void initTrendView(float ymin, float ymax)
        {
            if (ymin > ymax)
            {
                minValue = ymax;
                maxValue = ymin;
            }
            else
            {
                minValue = ymin;
                maxValue = ymax;
            }

            if (Math.Abs(ymin) > Math.Abs(maxValue))
            {
                stepCount = Math.Abs(minValue) * 2;
            }
            else
            {
                stepCount = Math.Abs(maxValue) * 2;
            }
        }

        /// <summary>
        /// Consumes the samples of one paint: it replaces data, formats the last sample into
        /// displayValue and marks one more slot of added. Null or empty input leaves data,
        /// displayValue and added unchanged.
        /// </summary>
        private void addNewValue(float[] yArray, string format)
        {
            // The very first call only clears counter, so the first paint after construction
            // neither updates data nor marks a slot.
            if (counter == 1)
            {
                counter = 0;
                return;
            }

            if (yArray == null || yArray.Length == 0)
            {
                return;
            }

            data = yArray;
            string displayDesiredValue = data[data.Length - 1].ToString();
            float desiredValue = data[data.Length - 1];

            // Without a format, the float's default ToString is shown; otherwise format is used as
            // a composite format string in the current culture, with the sample as argument 0.
            if (string.IsNullOrEmpty(format))
            {
                displayValue = displayDesiredValue;
            }
            else
            {
                displayValue = string.Format(CultureInfo.CurrentCulture, format, desiredValue).Trim();
            }

            // Marks run from index 39 downward, one per paint. Example: after three paints with
            // data, added[37] to added[39] are true, so only segments 37-38 and 38-39 are drawn.
            if (addedCounter >= 0)
            {
                added[addedCounter] = true;
                addedCounter--;
            }
        }

        /// <summary>
        /// Shifts a sample so minus half of stepCount maps to 0 height units. Example: maxValue 100 and sample
        /// 0 give 100, which is half of stepCount 200, so the point lands on the X axis.
        /// </summary>
        private float getValue(int index)
        {
            float value = data[index];
            return (stepCount / 2) + value;
        }

        /// <summary>
        /// Runs each time canvasView is invalidated. The order matters: initTrendView must set
        /// stepCount before DrawTrendLines divides by it, and addNewValue must replace data before
        /// the line is drawn. The width of XMaxLabel is measured once and used as a horizontal
        /// offset in both draw methods.
        /// </summary>
        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            info = args.Info;
            surface = args.Surface;
            canvas = surface.Canvas;
            string unit = string.Empty;

            GetTrendValues(out var ymin, out var ymax, out var yArray, out unit, out string format);
            canvas.Clear();
            initTrendView(ymin, ymax);
            addNewValue(yArray, format);
            float stringWidth = paintForValueText.MeasureText(XMaxLabel);
            DrawAxes(stringWidth);

            if (isTrendRequired)
            {
                DrawTrendLines(stringWidth, unit);
            }
        }

        /// <summary>
        /// Places the axes using margins of a twentieth of the width and a tenth of the height.
        /// Example: an 800x400 canvas gives margins of 40 and 40, a Y axis from (40,360) up to
        /// (40,40) and an X axis at y 200 from x 40 to 760, each ending in a 20 px arrowhead.
        /// </summary>
        void DrawAxes(float stringWidth)
        {
            int width = info.Width;
            int height = info.Height;

            int pxOffSet = width / 20;
            int pyOffSet = height / 10;

            int arrowLength = 20;
            int haftArrowwidth = 10;
            //Drawing Y Axis
            SKPoint start = new SKPoint(pxOffSet, height - pyOffSet);
            SKPoint end = new SKPoint(pxOffSet, pyOffSet);
            canvas.DrawLine(start.X, start.Y, end.X, end.Y, axisStrokePaint);
            SKPoint left = new SKPoint(end.X - haftArrowwidth, end.Y + arrowLength);
            SKPoint right = new SKPoint(end.X + haftArrowwidth, end.Y + arrowLength);
            canvas.DrawLine(end.X, end.Y, left.X, left.Y, axisStrokePaint);
            canvas.DrawLine(end.X, end.Y, right.X, right.Y, axisStrokePaint);

            //Drawing X Axis
            SKPoint xStart = new SKPoint(pxOffSet, height / 2);
            SKPoint xEnd = new SKPoint(width - pxOffSet, height / 2);
            canvas.DrawLine(xStart.X, xStart.Y, xEnd.X, xEnd.Y, axisStrokePaint);
            SKPoint xleft = new SKPoint(xEnd.X - arrowLength, xEnd.Y - haftArrowwidth);
            SKPoint xright = new SKPoint(xEnd.X - arrowLength, xEnd.Y + haftArrowwidth);
            canvas.DrawLine(xEnd.X, xEnd.Y, xleft.X, xleft.Y, axisStrokePaint);
            canvas.DrawLine(xEnd.X, xEnd.Y, xright.X, xright.Y, axisStrokePaint);

            string unitText = "t [s]";
            float textHeight = paintForValueText.TextSize;
            // The label is shifted left by the width of XMaxLabel, not by its own width, and
            // placed 35 px plus one text size below the axis.
            canvas.DrawText(unitText, xEnd.X - stringWidth, xEnd.Y + 35 + textHeight, paintForValueText);
        }

        /// <summary>
        /// Maps each sample to a pixel point and draws segments between marked neighbours. It then
        /// draws a dashed vertical marker at the last point, with the current value above it.
        /// </summary>
        void DrawTrendLines(float stringWidth, string unit)
        {
            int width = info.Width;
            int height = info.Height;

            int pxOffSet = width / 20;
            int unitOffSetX = pxOffSet + (int)(stringWidth + 15);
            int pyOffSet = height / 10;
            // Example: width 800 and an XMaxLabel width of 45 give unitOffSetX 100 and gridsize
            // (800-40-100)/40 = 16 by integer division, so points sit 16 px apart starting at x
            // 40.
            int gridsize = (width - pxOffSet - unitOffSetX) / data.Length;

            // Pixels per value unit. With height 400 and stepCount 200, steps is 320/200 = 1.6, so
            // sample 0 maps to y 200 (the X axis), sample 100 to y 40 and sample -100 to y 360.
            float steps = (height - (2 * pyOffSet)) / stepCount;

            SKPaint strokePaint = new SKPaint();
            strokePaint.Color = SKColor.Parse(GraphStrokeColorHex);
            strokePaint.StrokeWidth = GraphStrokeSize;

            SKPoint start = new SKPoint();
            SKPoint end = new SKPoint();
            // After the loop, end holds the last sample's point, which positions the marker; with
            // fewer than two samples the loop does not run and end stays at (0,0).
            for (int i = 0; i < data.Length - 1; i++)
            {
                start = new SKPoint(pxOffSet + (i * gridsize), (int)(height - pyOffSet - (steps * getValue(i))));
                end = new SKPoint(pxOffSet + ((i + 1) * gridsize), (int)(height - pyOffSet - (steps * getValue(i + 1))));

                // Unmarked segments are skipped, but their points are still computed, so end
                // always reaches the last sample.
                if (added[i] && added[i + 1])
                {
                    canvas.DrawLine(start.X, start.Y, end.X, end.Y, strokePaint);
                }
            }

            //Draw the current Value
            int xoffset = width / 20;
            // Only the Y values of these points are used, so the marker spans the full Y axis
            // height at the x of the last sample.
            SKPoint ystart = new SKPoint(xoffset, height - pyOffSet);
            SKPoint yend = new SKPoint(xoffset, pyOffSet);

            SKPoint yleft = new SKPoint(end.X, ystart.Y);
            SKPoint yright = new SKPoint(end.X, yend.Y);

            var linePath = new SKPath();
            linePath.MoveTo(yleft.X, yleft.Y);
            linePath.LineTo(yright.X, yright.Y);
            linePath.Close();

            // The marker and the value text are drawn whether or not the last slots of added are
            // marked.
            canvas.DrawPath(linePath, graphDashPaint);

            string displayText = displayValue + " " + unit;

            stringWidth = paintForValueText.MeasureText(displayText);
            float textHeight = paintForValueText.TextSize;
            // The text is centred on the marker, with its baseline one text size above the top of
            // the axis.
            canvas.DrawText(displayText, yright.X - (stringWidth / 2), yright.Y - textHeight, paintForValueText);
        }

        /// <summary>
        /// Copies the series chosen by CurrentTrendValue from the shared TrendListStack into
        /// yArray. Bounds, unit and format are overwritten for each element, so the last element's
        /// values win. The Ixt and I2xt series set no format, and the I2xt bounds are truncated to
        /// whole numbers by the int cast. A null stack leaves yArray null and both bounds at 0; an
        /// unmatched enum value yields an array of zeros.
        /// </summary>
        private void GetTrendValues(out float ymin, out float ymax, out float[] yArray, out string unit, out string format)
        {
            ymin = 0;
            ymax = 0;
            yArray = null;
            unit = string.Empty;
            format = string.Empty;
            TrendModel[] trendModels = TrendViewModel.SharedInstance.TrendListStack;

            if (trendModels != null)
            {
                var length = trendModels.Length;
                yArray = new float[length];
                for (int i = 0; i < length; i++)
                {
                    switch (CurrentTrendValue)
                    {
                        case TrendValueEnum.TREND_VALUE_SPEEDOMETER_MAIN:
                            ymin = trendModels[i].SpeedoMeterMainValueMin;
                            ymax = trendModels[i].SpeedoMeterMainValueMax;
                            unit = trendModels[i].SpeedoMeterMainUnit;
                            yArray[i] = trendModels[i].SpeedoMeterMainValue;
                            format = trendModels[i].SpeedoMeterMainFormat;
                            break;
                        case TrendValueEnum.TREND_VALUE_SPEEDOMETER_SECOND:
                            ymin = trendModels[i].SpeedoMeterSecondValueMin;
                            ymax = trendModels[i].SpeedoMeterSecondValueMax;
                            unit = trendModels[i].SpeedoMeterSecondUnit;
                            yArray[i] = trendModels[i].SpeedoMeterSecondValue;
                            format = trendModels[i].SpeedoMeterSecondFormat;
                            break;
                        case TrendValueEnum.TREND_VALUE_SPEEDOMETER_THIRD:
                            ymin = trendModels[i].SpeedoMeterThirdValueMin;
                            ymax = trendModels[i].SpeedoMeterThirdValueMax;
                            unit = trendModels[i].SpeedoMeterThirdUnit;
                            yArray[i] = trendModels[i].SpeedoMeterThirdValue;
                            format = trendModels[i].SpeedoMeterThirdFormat;
                            break;
                        case TrendValueEnum.TREND_VALUE_IXT_PANEL:
                            ymin = trendModels[i].IxtValueMin;
                            ymax = trendModels[i].IxtValueMax;
                            unit = trendModels[i].IxtUnit;
                            yArray[i] = trendModels[i].IxtValue;
                            break;
                        case TrendValueEnum.TREND_VALUE_I2XT_PANEL:
                            ymin = (int)trendModels[i].I2xtValueMin;
                            ymax = (int)trendModels[i].I2xtValueMax;
                            unit = trendModels[i].I2xtUnit;
                            yArray[i] = trendModels[i].I2xtValue;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        #endregion

        #region public methods
        /// <summary>
        /// Handler for UPDATE_TREND_PAGE; newValue receives the sending view model. The
        /// invalidation is queued on the main thread, and the drawing happens later in
        /// OnCanvasViewPaintSurface. Exceptions are logged by message only.
        /// </summary>
        public void RedrawTrendGraph(object newValue)
        {
            try
            {
                if (canvasView == null)
                {
                    return;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    canvasView.InvalidateSurface();
                });

            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }
        /// <summary>
        /// Handler for UPDATE_DIAGNOSIS_TREND_PAGE. The flag is stored before the null check, so it
        /// applies on the next paint even when this call does not invalidate.
        /// </summary>
        public void RedrawTrendGraph(object newValue, bool isTrendRequired)
        {
            this.isTrendRequired = isTrendRequired;
            try
            {
                if (canvasView == null)
                {
                    return;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    canvasView.InvalidateSurface();
                });

            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }
        /// <summary>
        /// Applies the display settings in one call, and GraphHeader also updates the title label
        /// here. TextSize and XYStrokeSize change only the properties, because the paints already
        /// hold their values; stroke size and color are read on every paint.
        /// </summary>
        public void SetGraphData(TrendValueEnum currentTrendValue, string grapghHeader, int textSize, int grapthStrokeSize, string grapthStrokeColorHex, int xyStrokeSize)
        {
            try
            {
                CurrentTrendValue = currentTrendValue;
                GraphHeader = grapghHeader;
                TextSize = textSize;
                GraphStrokeSize = grapthStrokeSize;
                GraphStrokeColorHex = grapthStrokeColorHex;
                XYStrokeSize = xyStrokeSize;
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }
        #endregion
    }
}
