/*
 * Keeps a rolling window of up to 40 TrendModel samples for one trend graph, together with that
 * graph's display settings, in a single shared instance. ManageTrendStack appends each sample,
 * dropping the oldest once 40 are held. It then sends "UPDATE_DIAGNOSIS_TREND_PAGE" with a flag
 * saying whether the graph should be shown. SetData picks which trend value is drawn and switches
 * between a titled, larger style and an untitled, compact one. Assigning null to TrendListStack
 * resets the window to 40 zero samples, and reading it returns the samples oldest first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class TrendViewModel : SmartKeyPadBaseModel
    {
        /// <summary>
        /// Capacity of the sample window. ManageTrendStack keeps the queue at this size once
        /// reached, and a null reset fills it to exactly this many entries.
        /// </summary>
        const int MAX_TEND_VAL_COUNT = 40;
        private ManualControlModel manualControlModel;
        //***********************************************************************
        // MIN_GRAPH_LIMIT: graph min limit.
        //***********************************************************************
        const string MIN_GRAPH_LIMIT = "-10s";

        //***********************************************************************
        // MAX_GRAPH_LIMIT: graph max limit.
        //***********************************************************************
        const string MAX_GRAPH_LIMIT = "t [s]";

        //***********************************************************************
        // trendQueue:stack to store trend records
        //***********************************************************************
        private Queue<TrendModel> trendQueue = new Queue<TrendModel>();

        //***********************************************************************
        // All other members of the class
        //***********************************************************************
        private string graphHeader = string.Empty;
        /// <summary>
        /// These starting values match the ones the untitled SetData branch sets again, so that
        /// branch returns the graph to its starting look.
        /// </summary>
        private int textSize = 30;
        private int graphStrokeSize = 1;
        private string graphStrokeColorHex = "#33b5e5";
        private int xyStrokeSize = 5;
        /// <summary>
        /// Read by OnTrendDataUpdated to decide whether the third speedometer trend may be shown.
        /// </summary>
        private TrendValueEnum currentTrendValue;
        private string xMinLabel = string.Empty;
        private string xMaxLabel = string.Empty;
        private string pageTitle = string.Empty;
        /// <summary>
        /// Created when the type is first used. With a private constructor, this is the only
        /// instance, reached through SharedInstance.
        /// </summary>
        private static TrendViewModel trendViewModel = new TrendViewModel();
        private TrendViewModel()
        {
            manualControlModel = ManualControlModel.ManualControlSharedInstace;
            // Navigation is still null here and must be assigned from outside before the back
            // command runs.
            BackCommand = new Command(OnBack);

        }
        //***********************************************************************
        // GraphHeader string: graph header
        //***********************************************************************
        public string GraphHeader
        {
            get
            {
                return graphHeader;
            }

            set
            {
                ChangeAndNotify(ref graphHeader, value);
            }
        }

        //***********************************************************************
        // TextSize int: graph header text size
        //***********************************************************************
        public int TextSize
        {
            get
            {
                return textSize;
            }

            set
            {
                ChangeAndNotify(ref textSize, value);
            }
        }

        //***********************************************************************
        // GraphStrokeSize int: graph stroke size
        //***********************************************************************
        public int GraphStrokeSize
        {
            get
            {
                return graphStrokeSize;
            }

            set
            {
                ChangeAndNotify(ref graphStrokeSize, value);
            }
        }

        //***********************************************************************
        // GraphStrokeColorHex string: graph stroke color
        //***********************************************************************
        public string GraphStrokeColorHex
        {
            get
            {
                return graphStrokeColorHex;
            }

            set
            {
                ChangeAndNotify(ref graphStrokeColorHex, value);
            }
        }

        //***********************************************************************
        // XYStrokeSize int: x and Y axis stroke size 
        //***********************************************************************
        public int XYStrokeSize
        {
            get
            {
                return xyStrokeSize;
            }

            set
            {
                ChangeAndNotify(ref xyStrokeSize, value);
            }
        }

        //***********************************************************************
        // TrendValueEnum currentTrendValue: enumeration value corresponding
        // to graph to be shown
        //***********************************************************************
        public TrendValueEnum CurrentTrendValue
        {
            get
            {
                return currentTrendValue;
            }

            set
            {
                // Changing the value also changes what the next ManageTrendStack notification
                // reports, since the show flag depends on it.
                ChangeAndNotify(ref currentTrendValue, value);
            }
        }

        //***********************************************************************
        // XMinLabel string: values on X axis, minX value
        //***********************************************************************
        public string XMinLabel
        {
            get
            {
                return xMinLabel;
            }
            set
            {
                ChangeAndNotify(ref xMinLabel, value);
            }
        }

        //***********************************************************************
        // XMaxLabel string: values on X axis, maxX value
        //***********************************************************************
        public string XMaxLabel
        {
            get
            {
                return xMaxLabel;
            }

            set
            {
                ChangeAndNotify(ref xMaxLabel, value);
            }
        }

        /// <summary>
        /// Set by SetData. The titled branch also copies it into GraphHeader.
        /// </summary>
        public string PageTitle
        {
            get
            {
                return pageTitle;
            }

            set
            {
                ChangeAndNotify(ref pageTitle, value);
            }
        }

        /// <summary>
        /// Gets the navigate to home command.
        /// </summary>
        /// <value>The back command.</value>
        public ICommand BackCommand { get; }

        //***********************************************************************
        // SharedInstance: singleton instance.
        //***********************************************************************
        public static TrendViewModel SharedInstance
        {
            get
            {
                return trendViewModel;
            }
        }


        //***********************************************************************
        // TrendListStack : stack to store trend records
        //***********************************************************************
        public TrendModel[] TrendListStack
        {
            set
            {
                // Only null is acted on: a non-null array is ignored and leaves the queue as it
                // was. The reset sends no update message.
                if (value == null)
                {
                    trendQueue.Clear();

                    var trendModel = new TrendModel()
                    {
                        SpeedoMeterMainValue = 0,
                        SpeedoMeterSecondValue = 0,
                        SpeedoMeterThirdValue = 0
                    };

                    for (int i = 0; i < MAX_TEND_VAL_COUNT; i++)
                    {
                        // Every slot holds the same zero-valued object, so a reset yields 40 zero
                        // samples.
                        trendQueue.Enqueue(trendModel);
                    }
                }
            }
            get
            {
                if (trendQueue != null)
                {
                    Array.Reverse(trendQueue.ToArray());
                    // Returns a new array in queue order, oldest sample first and newest last, so
                    // samples arriving later do not change it.
                    return trendQueue.ToArray(); ;
                }
                return null;

            }

        }

        /// <summary>
        /// Must be set before BackCommand runs, because OnBack calls PopModalAsync on it.
        /// </summary>
        public INavigation Navigation { get; set; }

        //***********************************************************************
        // ManageTrendStack: adds a trend record, dropping the oldest when full.
        //***********************************************************************
        public void ManageTrendStack(TrendModel model)
        {
            try
            {
                if (trendQueue != null)
                {
                    // Example: with 40 samples held, a new one dequeues the oldest and is then
                    // enqueued, leaving 40. With 12 held, it is simply added, giving 13.
                    if (trendQueue.Count == MAX_TEND_VAL_COUNT)
                    {
                        trendQueue.Dequeue();
                    }

                    trendQueue.Enqueue(model);
                    // Notifies after every sample. If the drive lookup in OnTrendDataUpdated
                    // throws, the catch below logs it and the sample stays queued, but no update
                    // message is sent.
                    OnTrendDataUpdated(this);
                }
            }
            catch (Exception ex)
            {
                //Handle general exception
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }

        }

        //***********************************************************************
        // SetData(object data): to Populate the given data's with the viewModel
        // Properties.
        //***********************************************************************
        public void SetData(object data)
        {
            // Expects a List<object> whose entries are a TrendValueEnum and either a title string
            // or null. Null data, or an object that is not a List<object>, leaves every property
            // unchanged.
            if (data != null)
            {
                var trendModel = data as List<object>;

                if (trendModel != null && trendModel.Count == 2 && trendModel[0] is TrendValueEnum && trendModel[1] is string)
                {
                    // Example: [TREND_VALUE_SPEEDOMETER_THIRD, "Speed"] gives title and header
                    // "Speed", text size 45, stroke 6 and XMaxLabel "t [s]".
                    PageTitle = ((string)trendModel[1]);
                    CurrentTrendValue = (TrendValueEnum)trendModel[0];
                    // Reads PageTitle, so it must follow the assignment above to pick up the new
                    // title.
                    GraphHeader = PageTitle;
                    TextSize = 45;
                    GraphStrokeSize = 6;
                    GraphStrokeColorHex = "#33b5e5";
                    XYStrokeSize = 5;
                    XMinLabel = string.Empty;
                    XMaxLabel = MAX_GRAPH_LIMIT;
                }
                else
                {
                    var model = data as List<object>;
                    if (model != null && model[1] == null)
                    {
                        // A null title selects the compact style: no title or header, text size
                        // 30, stroke 1 and no axis labels, while still switching the trend value.
                        PageTitle = string.Empty;
                        CurrentTrendValue = (TrendValueEnum)model[0];
                        GraphHeader = string.Empty;
                        TextSize = 30;
                        GraphStrokeSize = 1;
                        GraphStrokeColorHex = "#33b5e5";
                        XYStrokeSize = 5;
                        XMinLabel = string.Empty;
                        XMaxLabel = string.Empty;
                    }
                }
            }
        }

        //***********************************************************************
        // OnBack(): navigates to previous view
        //***********************************************************************
        private void OnBack()
        {
            // The returned task is not awaited, so the method returns before the modal page has
            // closed.
            Navigation.PopModalAsync();
        }

        //***********************************************************************
        // OnTrendDataUpdated(): notifies the trend page that data was updated
        //***********************************************************************
        private void OnTrendDataUpdated(TrendViewModel sender)
        {
            //***********************************************************************
            // For IOFirmware 6 drives without the max live view limit object, the
            // third speedometer trend is reported as not to be shown.
            //***********************************************************************
            if (DriveService.DriveServiceInstance.ConnectedDrive.ProductType.Contains("IOFW6") &&
                                                 (DriveService.DriveServiceInstance.GetIndexObjectSubObject("2DA2:1",
                                                 DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList)) == null
                                                 && currentTrendValue == TrendValueEnum.TREND_VALUE_SPEEDOMETER_THIRD)
            {
                // The condition is checked again for each new sample. Receivers get this view
                // model as sender and false.
                MessagingCenter.Send(this, "UPDATE_DIAGNOSIS_TREND_PAGE", false);

            }
            else
            {
                // Every other case, including other trend values on the same drive, sends true.
                // The send runs on whichever thread called ManageTrendStack.
                MessagingCenter.Send(this, "UPDATE_DIAGNOSIS_TREND_PAGE", true);
            }
        }
    }
}
