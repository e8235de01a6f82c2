/*
 * Draws a circular gauge with SkiaSharp. Each paint pass clears the canvas, strokes a silver arc
 * over the full fixed sweep, and overlays a coloured arc whose sweep is Value scaled between
 * MinValue and MaxValue. It then writes ValueString and Unit inside the same square. A repaint
 * happens only when the canvas is invalidated, through UpdateSpeedometer or IsUpdated turning
 * true; setting Value or the other bindable properties alone does not redraw. The paint handler
 * writes the layout fields (position, first canvas height), and the drawing helpers read them.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using SmartKeyPad.Util;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Speedometer : ContentView
    {
        /// <summary>
        /// SkiaSharp angles are in degrees, clockwise from the positive x-axis. The arc therefore
        /// starts lower-left and ends at 140 + 260 = 400, which is 40 degrees, lower-right, leaving
        /// a 100-degree gap at the bottom.
        /// </summary>
        const int CANVAS_START_ANGLE = 140;
        const int CANVAS_SWEEP_ANGLE = 260;

        string valueString = string.Empty;
        string unit = string.Empty;
        int stroke = 12;
        int xPos;
        int yPos;
        float speedometerValue;
        float speedometerMaxValue;
        float minValue;
        /// <summary>
        /// Stays 0 until Stroke is assigned, so by default the gauge fills the shorter canvas side
        /// completely.
        /// </summary>
        int margin;
        /// <summary>
        /// Captured on the first paint only and never refreshed, so text size keeps following the
        /// original height after a resize.
        /// </summary>
        int canvasHeight;

        public static readonly BindableProperty ValueStringProperty =
            BindableProperty.Create(nameof(ValueString), typeof(string), typeof(Speedometer), string.Empty, BindingMode.TwoWay, propertyChanged: null);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(float), typeof(Speedometer), (float)0, BindingMode.TwoWay, propertyChanged: null);

        public static readonly BindableProperty MaxValueProperty =
            BindableProperty.Create(nameof(MaxValue), typeof(float), typeof(Speedometer), (float)0, BindingMode.TwoWay, propertyChanged: null);

        public static readonly BindableProperty MinValueProperty =
            BindableProperty.Create(nameof(MinValue), typeof(float), typeof(Speedometer), (float)0, BindingMode.TwoWay, propertyChanged: null);

        public static readonly BindableProperty UnitProperty =
            BindableProperty.Create(nameof(Unit), typeof(string), typeof(Speedometer), string.Empty, BindingMode.TwoWay, propertyChanged: null);

        /// <summary>
        /// The only property here with a change callback, which makes it the bindable way to
        /// request a repaint.
        /// </summary>
        public static readonly BindableProperty IsUpdatedProperty =
            BindableProperty.Create(nameof(IsUpdated), typeof(bool), typeof(Speedometer), false, BindingMode.TwoWay, null, OnIsUpdatedPropertyChanged, null, null);

        public float Value
        {
            set
            {
                SetValue(ValueProperty, value);
            }
            get
            {
                return (float)GetValue(ValueProperty);
            }
        }

        public float MaxValue
        {
            set
            {
                SetValue(MaxValueProperty, value);
            }
            get
            {
                return (float)GetValue(MaxValueProperty);
            }
        }

        public float MinValue
        {
            set
            {
                SetValue(MinValueProperty, value);
            }
            get
            {
                return (float)GetValue(MinValueProperty);
            }
        }

        public string ValueString
        {
            set
            {
                SetValue(ValueStringProperty, value);
            }
            get
            {
                return (string)GetValue(ValueStringProperty);
            }
        }

        public string Unit
        {
            set
            {
                SetValue(UnitProperty, value);
            }
            get
            {
                return (string)GetValue(UnitProperty);
            }
        }

        /// <summary>
        /// A plain property, not bindable; setting it recomputes margin but does not repaint. For
        /// example, Stroke = 12 gives margin 22.
        /// </summary>
        public int Stroke
        {
            set
            {
                stroke = value;
                margin = stroke + 10;
            }
            get
            {
                return stroke;
            }
        }

        public bool IsUpdated
        {
            set { SetValue(IsUpdatedProperty, value); }
            get { return (bool)GetValue(IsUpdatedProperty); }
        }

        public Speedometer()
        {
            InitializeComponent();
            canvasView.PaintSurface += OnCanvasViewPaintSurface;
        }

        /// <summary>
        /// Only requests a repaint; the drawing happens later in OnCanvasViewPaintSurface, using
        /// the property values current at that moment. Exceptions are logged, not rethrown.
        /// </summary>
        public void UpdateSpeedometer(object value)
        {
            try
            {
                if (canvasView != null)
                {
                    canvasView.InvalidateSurface();
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, nameof(UpdateSpeedometer));
            }
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;

            if (canvasHeight == 0)
            {
                canvasHeight = info.Height;
            }

            int speedometerSize;
            // The gauge is a square sized from the shorter side. For example, a 400x300 canvas
            // with margin 22 gives size 278, xPos (400-278)/2 = 61 and yPos (300-278)/2 = 11.
            if (info.Width <= info.Height)
            {
                speedometerSize = info.Width - margin;
            }
            else
            {
                speedometerSize = info.Height - margin;
            }

            xPos = (info.Width - speedometerSize) / 2;
            yPos = (info.Height - speedometerSize) / 2;

            // Every pass redraws everything, so the old arc and text must be wiped first.
            canvas.Clear();

            //Creates an empty speedometer at full angle 
            SpeedometerView(canvas, xPos, yPos, speedometerSize, speedometerSize, CANVAS_START_ANGLE, CANVAS_SWEEP_ANGLE, Color.Silver.ToSKColor(), Stroke);
            //Gets the new angle based on value
            float value = GetTransformedSweepAngle(Value, MinValue, MaxValue, CANVAS_SWEEP_ANGLE, 0);
            // Colour depends only on the magnitude of Value against MaxValue; MinValue plays no
            // part.
            var color = GetColour(Value, MaxValue);

            //Adds the new value at required angle
            SpeedometerView(canvas, xPos, yPos, speedometerSize, speedometerSize, CANVAS_START_ANGLE, value, color, Stroke);

            //Adds value and unit text
            AddValueAndUnitText(canvas, xPos, yPos, speedometerSize, speedometerSize, ValueString, Unit);

        }

        /// <summary>
        /// Starts from the default blue and switches to red when the absolute input exceeds
        /// inputHigh. For example, -120 with a maximum of 100 compares 120 &gt; 100 and returns
        /// red.
        /// </summary>
        SKColor GetColour(float input, float inputHigh)
        {
            var color = Color.FromHex("#33b5e5").ToSKColor();
            if (input < 0)
            {
                input = input * -1;
            }

            if (input > inputHigh)
            {
                color = Color.Red.ToSKColor();
            }
            return color;
        }

        /// <summary>
        /// Linearly maps the absolute input from [inputLow, inputHigh] onto [outputLow,
        /// outputHigh]. The caller passes 260 and 0, so input 50 with range 0..100 gives 0.5 * 260
        /// = 130 degrees.
        /// </summary>
        float GetTransformedSweepAngle(float input, float inputLow, float inputHigh, float outputHigh, float outputLow)
        {
            if (input < 0)
            {
                input = input * -1;
            }

            float value = ((input - inputLow) / (inputHigh - inputLow)) * (outputHigh - outputLow) + outputLow;

            // 0/0 yields NaN, for example when Value, MinValue and MaxValue are all still at their
            // default 0. The sweep becomes 0, so no coloured arc shows.
            if (float.IsNaN(value))
            {
                value = 0;
            }

            // Anything above the maximum is clamped to the full sweep, so the coloured arc never
            // passes the end of the silver track.
            if (input > 0 && input > inputHigh)
            {
                value = CANVAS_SWEEP_ANGLE;
            }

            return value;
        }

        /// <summary>
        /// The bounding box spans x to x+height horizontally and y to y+width vertically; the
        /// caller passes the same size for both, so the box is square. Each call creates its own
        /// paint and path.
        /// </summary>
        void SpeedometerView(SKCanvas canvas, float x, float y, float height, float width,
            float startAngle, float sweepAngle, SKColor color, int strockWidth)
        {
            var StrokeWidth = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = color,
                StrokeWidth = strockWidth
            };

            var path = new SKPath();
            var oval = new SKRect(
                x,
                y,
                x + height,
                y + width);
            path.AddArc(oval, startAngle, sweepAngle);
            canvas.DrawPath(path, StrokeWidth);
        }

        /// <summary>
        /// Text is placed by DrawTextOnPath along the outline of the gauge square. The horizontal
        /// offset moves along the top edge, and the vertical offset pushes the text down from it.
        /// Both text paints use canvasHeight / 10 as integer division, so a 300-pixel-high canvas
        /// gives size 30.
        /// </summary>
        void AddValueAndUnitText(SKCanvas canvas, float x, float y, float height, float width, string valueText, string unitText)
        {
            var path = new SKPath();
            var oval = new SKRect(
                x,
                y,
                x + height,
                y + width);

            var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                MaskFilter = SKMaskFilter.CreateBlur(SKBlurStyle.Inner, 0.5f),
                StrokeWidth = 1,
                TextSize = canvasHeight / 10,
                FakeBoldText = true,
                Color = SKColors.Black,
                Typeface = SKTypeface.FromFamilyName("Roboto", SKTypefaceStyle.Normal)
            };

            // AddRect defaults to clockwise from the top-left corner, which makes the first path
            // segment the top edge the offsets are measured along.
            path.AddRect(oval);

            // Puts the value baseline halfway down the square. The unit later goes at height -
            // height/7, for example 278 - 39.7 = 238.3.
            var valueYpath = height / 2;

            if (valueText != null)
            {
                // Value text is drawn only on iOS and Android; other platforms skip it. The
                // per-character constant shifts the start left to roughly centre the text: "42" on
                // Android with width 278 starts at 139 - 15 = 124.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    canvas.DrawTextOnPath(valueText, path, width / 2 - (valueText.Length * 7.3f), valueYpath, paint);
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    canvas.DrawTextOnPath(valueText, path, width / 2 - (valueText.Length * 7.5f), valueYpath, paint);
                }
            }

            var unitPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                MaskFilter = SKMaskFilter.CreateBlur(SKBlurStyle.Inner, 0.5f),
                StrokeWidth = 0.5f,
                TextSize = canvasHeight / 10,
                FakeBoldText = true,
                Color = Color.FromHex("#555555").ToSKColor(),
                Typeface = SKTypeface.FromFamilyName("Roboto", SKTypefaceStyle.Normal)
            };

            if (unitText != null)
            {
                canvas.DrawTextOnPath(unitText, path, width / 2 - (unitText.Length * 9.3f), height - (height / 7), unitPaint);
            }
            
        }

        /// <summary>
        /// Repaints only when the new value is true; setting IsUpdated to false does nothing.
        /// Bindable change callbacks fire only on an actual change, so IsUpdated must go back to
        /// false before another true can trigger a further repaint. Any exception is swallowed.
        /// </summary>
        private static void OnIsUpdatedPropertyChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            try
            {
                var speedometer = bindableObject as Speedometer;
                if (speedometer != null)
                {
                    if (newValue is bool && (bool)newValue == true)
                    {
                        speedometer.canvasView?.InvalidateSurface();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
