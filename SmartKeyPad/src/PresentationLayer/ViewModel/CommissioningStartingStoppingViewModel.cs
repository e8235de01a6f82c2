/*
 * Holds the motor start method, start-at-power-up and stop method choices for a commissioning
 * screen. It reads the option lists and current selections through getter delegates from one
 * handler dictionary and writes picks through setter delegates from another, so the getter
 * dictionary must be supplied before any property is read. A pick from the list is debounced: each
 * setter keeps the latest label in a string field and runs one background task that waits 1200 ms,
 * restarting the wait whenever a newer pick cancels its token, then sends the last label to the
 * set handler. The getters refresh those string fields only while no write is pending, and they
 * share a lock on the instance with the setters. The item command routes a tapped row to one of
 * the three setters, and Dispose waits for pending writes to end.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using SmartKeyPad.Model;
using SmartKeyPad.Utility;
using TemplateUI = SmartKeyPad.UI;


namespace SmartKeyPad.PresentationLayer.ViewModel
{
	/// <summary>
	/// Commissioning Motor Starting & Stopping View Model
	/// </summary>
	internal class CommissioningStartingStoppingViewModel : SmartKeyPadBaseModel
	{
		/// <summary>
		/// Getter delegates keyed by property name, such as "StartMethodData"; assigned by
		/// SetDictionaryForPropertyHandlers and queried on every get of the list and selection
		/// properties.
		/// </summary>
		private Dictionary<String, PropertyHandler<Object>> propHandlerDictionary;
		/// <summary>
		/// Setter delegates keyed as "set_" plus the property name; each receives the chosen label
		/// string. Every call site checks this field for null, so while it is null picks are
		/// dropped without a write.
		/// </summary>
		private Dictionary<String, PropertySetHandler<Object>> propSetHandlerDictionary;

		private System.Windows.Input.ICommand itemStartSelectedCommand;

		/// <summary>
		/// Default selections; each getter replaces its field with the handler's value, so these
		/// stand only until the first read.
		/// </summary>
		private TemplateUI.TemplateBaseClass startMethodCurrentSelection = new TemplateUI.TemplateLabelAndInfoText() { ItemLabelText = LocalisedString.TXT_NORMAL, ItemInfoText = LocalisedString.TXT_NORMAL_OPTION_INFO, TemplateTypeValue = TemplateUI.TypeOfTemplate.LabelInfoTemplate };
		private TemplateUI.TemplateBaseClass startAtPowerUpCurrentSelection = new TemplateUI.TemplateLabelAndInfoText() { ItemLabelText = LocalisedString.TXT_OFF, ItemInfoText = LocalisedString.TXT_OFF_OPTION_INFO, TemplateTypeValue = TemplateUI.TypeOfTemplate.LabelInfoTemplate };
		private TemplateUI.TemplateBaseClass stopMethodCurrentSelection = new TemplateUI.TemplateLabelInfoTextAndImage() { ItemLabelText = LocalisedString.TXT_RAMP_STOP, ItemInfoText = LocalisedString.TXT_RAMP_STOP_OPTION_INFO, TemplateTypeValue = TemplateUI.TypeOfTemplate.LabelInfoImageTemplate, ItemImage = "ic_ramp_stop.png" };

		/// <summary>
		/// Default option lists, also replaced on each get; startMethodData is read directly by
		/// OnItemSelectCommand, so it holds whatever list the getter last fetched.
		/// </summary>
		private ObservableCollection<TemplateUI.TemplateBaseClass> startMethodData = new ObservableCollection<TemplateUI.TemplateBaseClass>() { new TemplateUI.TemplateLabelAndInfoText() { ItemLabelText = LocalisedString.TXT_NORMAL, ItemInfoText = LocalisedString.TXT_NORMAL_OPTION_INFO, TemplateTypeValue = TemplateUI.TypeOfTemplate.LabelInfoTemplate },
																																new TemplateUI.TemplateLabelAndInfoText() { ItemLabelText = LocalisedString.TXT_FLYING_RESTART, ItemInfoText = LocalisedString.TXT_FLYING_RESTART_OPTION_INFO, TemplateTypeValue = TemplateUI.TypeOfTemplate.LabelInfoTemplate }};

		private ObservableCollection<TemplateUI.TemplateBaseClass> startAtPowerUpData = new ObservableCollection<TemplateUI.TemplateBaseClass>() { new TemplateUI.TemplateLabelAndInfoText() { ItemLabelText = LocalisedString.TXT_OFF, ItemInfoText = LocalisedString.TXT_OFF_OPTION_INFO, TemplateTypeValue = TemplateUI.TypeOfTemplate.LabelInfoTemplate },
																																  new TemplateUI.TemplateLabelAndInfoText() { ItemLabelText = LocalisedString.TXT_ON, ItemInfoText = LocalisedString.TXT_ON_OPTION_INFO, TemplateTypeValue = TemplateUI.TypeOfTemplate.LabelInfoTemplate }};

		private ObservableCollection<TemplateUI.TemplateBaseClass> stopMethodData = new ObservableCollection<TemplateUI.TemplateBaseClass>() { new TemplateUI.TemplateLabelInfoTextAndImage() { ItemLabelText = LocalisedString.TXT_RAMP_STOP, ItemInfoText = LocalisedString.TXT_RAMP_STOP_OPTION_INFO, TemplateTypeValue = TemplateUI.TypeOfTemplate.LabelInfoImageTemplate, ItemImage = "ic_ramp_stop.png" },
																															  new TemplateUI.TemplateLabelInfoTextAndImage() { ItemLabelText = LocalisedString.TXT_COAST_STOP, ItemInfoText = LocalisedString.TXT_COAST_STOP_OPTION_INFO, TemplateTypeValue = TemplateUI.TypeOfTemplate.LabelInfoImageTemplate, ItemImage = "ic_coast_stop.png" }};

		/// <summary>
		/// Latest label per setting: the setters compare against it to drop repeats, and the
		/// delayed task sends it when its wait ends. A getter overwrites it only while the matching
		/// token is null.
		/// </summary>
		private String currentStartMethodType = String.Empty;
		private String currentStartPowerUpMethodType = String.Empty;
		private String currentStopMethodType = String.Empty;

		/// <summary>
		/// Non-null while a debounced write is pending for that setting; a setter cancels it to
		/// restart the wait, and the task sets it back to null just before writing.
		/// </summary>
		private CancellationTokenSource tokenStart;
		private CancellationTokenSource tokenStartAtPowerUp;
		private CancellationTokenSource tokenStop;

		//This variable is used to differentiate, whether value passed for setting start or stop method is from user or within the code. 
		//Set it to false when setting value within the code
		public bool userRadioButtonSelection = true;

		/// <summary>
		/// Last delay task started for each setting, kept so Dispose can wait for it.
		/// </summary>
		private System.Threading.Tasks.Task startMethodSelectionSetTask;
		private System.Threading.Tasks.Task startPowerUpMethodSetTask;
		private System.Threading.Tasks.Task stopMethodSetTask;

		/// <summary>
		/// Gets and sets Start/Stop item select command
		/// </summary>
		public System.Windows.Input.ICommand ItemSelectedCommand
		{
			get => itemStartSelectedCommand;
			set
			{
				if (itemStartSelectedCommand != value)
				{
					ChangeAndNotify(ref itemStartSelectedCommand, value);
				}
			}
		}

		/// <summary>
		/// Gets and sets list of start method selection values.
		/// </summary>
		public ObservableCollection<TemplateUI.TemplateBaseClass> StartMethodData
		{
			get
			{
				// Re-fetched from the handler on every read, so a list assigned through the setter
				// stays in the field only until the next get.
				startMethodData = propHandlerDictionary["StartMethodData"]() as ObservableCollection<TemplateUI.TemplateBaseClass>;
				return startMethodData;
			}
			set
			{
				ChangeAndNotify(ref startMethodData, value);
			}
		}

		/// <summary>
		/// Gets and sets list of start at power up selection values.
		/// </summary>
		public ObservableCollection<TemplateUI.TemplateBaseClass> StartAtPowerUpData
		{
			get
			{
				startAtPowerUpData = propHandlerDictionary["StartAtPowerUpData"]() as ObservableCollection<TemplateUI.TemplateBaseClass>;
				return startAtPowerUpData;
			}
			set
			{
				ChangeAndNotify(ref startAtPowerUpData, value);
			}
		}

		/// <summary>
		/// Gets and sets list of stop method selection values.
		/// </summary>
		public ObservableCollection<TemplateUI.TemplateBaseClass> StopMethodData
		{
			get
			{
				stopMethodData = propHandlerDictionary["StopMethodData"]() as ObservableCollection<TemplateUI.TemplateBaseClass>;
				return stopMethodData;
			}
			set
			{
				ChangeAndNotify(ref stopMethodData, value);
			}
		}


		/// <summary>
		/// Gets and sets current Motor Start selection value
		/// </summary>
		public TemplateUI.TemplateBaseClass StartMethodCurrentSelection
		{
			get
			{
				// The handler must return a TemplateLabelAndInfoText here: any other type fails
				// the cast, and a null result reaches the ItemLabelText read below whenever no
				// pick is pending.
				startMethodCurrentSelection = propHandlerDictionary["StartMethodCurrentSelection"]() as TemplateUI.TemplateBaseClass;

				TemplateUI.TemplateLabelAndInfoText startMethodLabelAndInfo = (TemplateUI.TemplateLabelAndInfoText)startMethodCurrentSelection;
				// Caching the label here keeps the setter's duplicate check in step with what the
				// drive reports, unless a pick is still waiting to be written.
				lock (this)
				{
					if (tokenStart == null)
					{
						currentStartMethodType = startMethodLabelAndInfo.ItemLabelText;
					}
				}

				return startMethodCurrentSelection;
			}
			set
			{
				// True means a pick from the list, which is debounced. False means a value set
				// from code, which is written at once and restores the flag for the next call.
				if (userRadioButtonSelection)
				{
					string currentValue = string.Empty;

					// Only these three exact types yield a label; a subclass or any other type
					// leaves currentValue empty and the pick is ignored below. The value must not
					// be null, since GetType is called on it.
					if (value.GetType() == typeof(TemplateUI.TemplateLabelText))
					{
						TemplateUI.TemplateLabelText itemLabelText = (TemplateUI.TemplateLabelText)value;
						currentValue = itemLabelText.ItemLabelText;
					}
					else if (value.GetType() == typeof(TemplateUI.TemplateLabelAndInfoText))
					{
						TemplateUI.TemplateLabelAndInfoText itemLabelAndInfoText = (TemplateUI.TemplateLabelAndInfoText)value;
						currentValue = itemLabelAndInfoText.ItemLabelText;
					}
					else if (value.GetType() == typeof(TemplateUI.TemplateLabelInfoTextAndImage))
					{
						TemplateUI.TemplateLabelInfoTextAndImage itemLabelInfoTextAndImage = (TemplateUI.TemplateLabelInfoTextAndImage)value;
						currentValue = itemLabelInfoTextAndImage.ItemLabelText;
					}

					if (string.IsNullOrEmpty(currentValue))
					{
						return;
					}

					// Skips a re-pick of the value already shown or pending. The getter refreshes
					// this field from the handler on reads made while no pick is pending.
					if (currentStartMethodType.Equals(currentValue))
					{
						return;
					}

					// The latest label is stored under the lock first, so whichever task is
					// pending sends this value when its wait ends.
					lock (this)
					{
						currentStartMethodType = currentValue;

						// No write pending, so one is started. Example: a pick at 0 ms schedules
						// the write for about 1200 ms; a second pick at 500 ms cancels the token,
						// the delay throws, the loop swaps in a new token and waits again, so one
						// write carrying the second label goes out at about 1700 ms.
						if (tokenStart == null)
						{
							tokenStart = new CancellationTokenSource();

							startMethodSelectionSetTask = System.Threading.Tasks.Task.Run(async () =>
								{
									while (true)
									{
										try
										{
											// The token is read from the field on each pass, so
											// after a cancel the loop waits on the replacement
											// made in the catch below.
											await System.Threading.Tasks.Task.Delay(1200, tokenStart.Token);
											break;
										}
										catch (OperationCanceledException)
										{
											tokenStart?.Dispose();
											tokenStart = new CancellationTokenSource();
										}
									}

									// Clearing the token under the lock before the write lets the
									// getter resume refreshing the label field, and makes the next
									// pick start a new task instead of cancelling this ended one.
									lock (this)
									{
										tokenStart?.Dispose();
										tokenStart = null;

										if (propSetHandlerDictionary != null)
										{
											propSetHandlerDictionary["set_StartMethodCurrentSelection"](currentStartMethodType);
										}

									}
								});
						}
						else
						{
							try
							{
								// A write is pending: cancelling restarts its 1200 ms wait, and
								// the label stored above is the one it will send.
								tokenStart.Cancel();
							}
							catch (ObjectDisposedException)
							{
								// If the token was already disposed, a new token and delay task
								// are started with the same wait-then-write steps.
								tokenStart = new CancellationTokenSource();

								startMethodSelectionSetTask = System.Threading.Tasks.Task.Run(async () =>
									{
										while (true)
										{
											try
											{
												await System.Threading.Tasks.Task.Delay(1200, tokenStart.Token);
												break;
											}
											catch (OperationCanceledException)
											{
												tokenStart?.Dispose();
												tokenStart = new CancellationTokenSource();
											}
										}

										tokenStart?.Dispose();
										tokenStart = null;

										if (propSetHandlerDictionary != null)
										{
											propSetHandlerDictionary["set_StartMethodCurrentSelection"](currentStartMethodType);
										}
									});
							}
							catch (System.NullReferenceException)
							{
								// Same restart when the token field is found null at the cancel
								// call.
								tokenStart = new CancellationTokenSource();

								startMethodSelectionSetTask = System.Threading.Tasks.Task.Run(async () =>
									{
										while (true)
										{
											try
											{
												await System.Threading.Tasks.Task.Delay(1200, tokenStart.Token);
												break;
											}
											catch (OperationCanceledException)
											{
												tokenStart?.Dispose();
												tokenStart = new CancellationTokenSource();
											}
										}

										tokenStart?.Dispose();
										tokenStart = null;

										if (propSetHandlerDictionary != null)
										{
											propSetHandlerDictionary["set_StartMethodCurrentSelection"](currentStartMethodType);
										}
									});
							}
						}
					}
				}
				else
				{
					// Code-set path: the flag is restored first, so it covers only this one
					// assignment; the label is written at once with no delay. The value must be a
					// TemplateLabelAndInfoText or the cast throws.
					userRadioButtonSelection = true;

					TemplateUI.TemplateLabelAndInfoText itemLabelAndInfoText = (TemplateUI.TemplateLabelAndInfoText)value;

					String currentValue = itemLabelAndInfoText.ItemLabelText;

					if (propSetHandlerDictionary != null)
					{
						propSetHandlerDictionary["set_StartMethodCurrentSelection"](currentValue);
					}
					// Listeners are notified of the new selection, though the next get still
					// returns the handler's value.
					ChangeAndNotify(ref startMethodCurrentSelection, value);
				}
			}
		}


		/// <summary>
		/// Gets and sets current Motor Start at power up value
		/// </summary>
		public TemplateUI.TemplateBaseClass StartAtPowerUpCurrentSelection
		{
			get
			{
				// Same refresh as the start method getter; its own token decides whether
				// currentStartPowerUpMethodType may be overwritten.
				startAtPowerUpCurrentSelection = propHandlerDictionary["StartAtPowerUpCurrentSelection"]() as TemplateUI.TemplateBaseClass;

				TemplateUI.TemplateLabelAndInfoText startMethodLabelAndInfo = (TemplateUI.TemplateLabelAndInfoText)startAtPowerUpCurrentSelection;
				lock (this)
				{
					if (tokenStartAtPowerUp == null)
					{
						currentStartPowerUpMethodType = startMethodLabelAndInfo.ItemLabelText;
					}
				}

				return startAtPowerUpCurrentSelection;
			}
			set
			{
				if (userRadioButtonSelection)
				{
					string currentValue = string.Empty;

					if (value.GetType() == typeof(TemplateUI.TemplateLabelText))
					{
						TemplateUI.TemplateLabelText itemLabelText = (TemplateUI.TemplateLabelText)value;
						currentValue = itemLabelText.ItemLabelText;
					}
					else if (value.GetType() == typeof(TemplateUI.TemplateLabelAndInfoText))
					{
						TemplateUI.TemplateLabelAndInfoText itemLabelAndInfoText = (TemplateUI.TemplateLabelAndInfoText)value;
						currentValue = itemLabelAndInfoText.ItemLabelText;
					}
					else if (value.GetType() == typeof(TemplateUI.TemplateLabelInfoTextAndImage))
					{
						TemplateUI.TemplateLabelInfoTextAndImage itemLabelInfoTextAndImage = (TemplateUI.TemplateLabelInfoTextAndImage)value;
						currentValue = itemLabelInfoTextAndImage.ItemLabelText;
					}

					if (string.IsNullOrEmpty(currentValue))
					{
						return;
					}

					// Same repeat check as the start method setter, against the power-up label.
					if (currentStartPowerUpMethodType.Equals(currentValue))
					{
						return;
					}

					lock (this)
					{

						currentStartPowerUpMethodType = currentValue;

						// Same 1200 ms debounce as the start method, on separate token and task
						// fields, so a pick on one setting never restarts the wait of another.
						if (tokenStartAtPowerUp == null)
						{
							tokenStartAtPowerUp = new CancellationTokenSource();

							startPowerUpMethodSetTask = System.Threading.Tasks.Task.Run(async () =>
								{
									while (true)
									{
										try
										{
											await System.Threading.Tasks.Task.Delay(1200, tokenStartAtPowerUp.Token);
											break;
										}
										catch (OperationCanceledException)
										{
											tokenStartAtPowerUp?.Dispose();
											tokenStartAtPowerUp = new CancellationTokenSource();
										}
									}

									lock (this)
									{
										tokenStartAtPowerUp?.Dispose();
										tokenStartAtPowerUp = null;

										if (propSetHandlerDictionary != null)
										{
											propSetHandlerDictionary["set_StartAtPowerUpCurrentSelection"](currentStartPowerUpMethodType);
										}
									}
								});
						}
						else
						{
							try
							{
								// Cancelling restarts the pending power-up wait; the stored label
								// is sent when it ends.
								tokenStartAtPowerUp.Cancel();
							}
							catch (ObjectDisposedException)
							{
								// Disposed or null token: a fresh token and delay task are started
								// with the same steps.
								tokenStartAtPowerUp = new CancellationTokenSource();

								startPowerUpMethodSetTask = System.Threading.Tasks.Task.Run(async () =>
									{
										while (true)
										{
											try
											{
												await System.Threading.Tasks.Task.Delay(1200, tokenStartAtPowerUp.Token);
												break;
											}
											catch (OperationCanceledException)
											{
												tokenStartAtPowerUp?.Dispose();
												tokenStartAtPowerUp = new CancellationTokenSource();
											}
										}

										tokenStartAtPowerUp?.Dispose();
										tokenStartAtPowerUp = null;

										if (propSetHandlerDictionary != null)
										{
											propSetHandlerDictionary["set_StartAtPowerUpCurrentSelection"](currentStartPowerUpMethodType);
										}
									});
							}
							catch (System.NullReferenceException)
							{
								tokenStartAtPowerUp = new CancellationTokenSource();

								startPowerUpMethodSetTask = System.Threading.Tasks.Task.Run(async () =>
									{
										while (true)
										{
											try
											{
												await System.Threading.Tasks.Task.Delay(1200, tokenStartAtPowerUp.Token);
												break;
											}
											catch (OperationCanceledException)
											{
												tokenStartAtPowerUp?.Dispose();
												tokenStartAtPowerUp = new CancellationTokenSource();
											}
										}

										tokenStartAtPowerUp?.Dispose();
										tokenStartAtPowerUp = null;

										if (propSetHandlerDictionary != null)
										{
											propSetHandlerDictionary["set_StartAtPowerUpCurrentSelection"](currentStartPowerUpMethodType);
										}
									});
							}
						}
					}

				}
				else
				{
					// From code the value must be a TemplateLabelAndInfoText; it is written at
					// once and the flag is restored.
					userRadioButtonSelection = true;

					TemplateUI.TemplateLabelAndInfoText itemLabelAndInfoText = (TemplateUI.TemplateLabelAndInfoText)value;

					String currentValue = itemLabelAndInfoText.ItemLabelText;

					if (propSetHandlerDictionary != null)
					{
						propSetHandlerDictionary["set_StartAtPowerUpCurrentSelection"](currentValue);
					}
					ChangeAndNotify(ref startAtPowerUpCurrentSelection, value);
				}
			}
		}


		/// <summary>
		/// Gets and sets current Motor Stop method selection value
		/// </summary>
		public TemplateUI.TemplateBaseClass StopMethodCurrentSelection
		{
			get
			{
				stopMethodCurrentSelection = propHandlerDictionary["StopMethodCurrentSelection"]() as TemplateUI.TemplateBaseClass;

				// Stop entries use the image template, so the handler's value must be a
				// TemplateLabelInfoTextAndImage for this cast.
				TemplateUI.TemplateLabelInfoTextAndImage templateLabelInfoTextAndImage = (TemplateUI.TemplateLabelInfoTextAndImage)stopMethodCurrentSelection;
				lock (this)
				{
					if (tokenStop == null)
					{
						currentStopMethodType = templateLabelInfoTextAndImage.ItemLabelText;
					}
				}

				return stopMethodCurrentSelection;
			}
			set
			{
				if (userRadioButtonSelection)
				{
					string currentValue = string.Empty;

					if (value.GetType() == typeof(TemplateUI.TemplateLabelText))
					{
						TemplateUI.TemplateLabelText itemLabelText = (TemplateUI.TemplateLabelText)value;
						currentValue = itemLabelText.ItemLabelText;
					}
					else if (value.GetType() == typeof(TemplateUI.TemplateLabelAndInfoText))
					{
						TemplateUI.TemplateLabelAndInfoText itemLabelAndInfoText = (TemplateUI.TemplateLabelAndInfoText)value;
						currentValue = itemLabelAndInfoText.ItemLabelText;
					}
					else if (value.GetType() == typeof(TemplateUI.TemplateLabelInfoTextAndImage))
					{
						TemplateUI.TemplateLabelInfoTextAndImage itemLabelInfoTextAndImage = (TemplateUI.TemplateLabelInfoTextAndImage)value;
						currentValue = itemLabelInfoTextAndImage.ItemLabelText;
					}

					if (string.IsNullOrEmpty(currentValue))
					{
						return;
					}

					// Same repeat check as the other setters, against the stop label.
					if (currentStopMethodType.Equals(currentValue))
					{
						return;
					}

					lock (this)
					{
						currentStopMethodType = currentValue;

						// Same 1200 ms debounce, writing through "set_StopMethodCurrentSelection".
						if (tokenStop == null)
						{
							tokenStop = new CancellationTokenSource();

							stopMethodSetTask = System.Threading.Tasks.Task.Run(async () =>
								{
									while (true)
									{
										try
										{
											await System.Threading.Tasks.Task.Delay(1200, tokenStop.Token);
											break;
										}
										catch (OperationCanceledException)
										{
											tokenStop?.Dispose();
											tokenStop = new CancellationTokenSource();
										}
									}

									lock (this)
									{
										tokenStop?.Dispose();
										tokenStop = null;

										if (propSetHandlerDictionary != null)
										{
											propSetHandlerDictionary["set_StopMethodCurrentSelection"](currentStopMethodType);
										}
									}
								});
						}
						else
						{
							try
							{
								// Cancelling restarts the pending stop wait; the stored label is
								// sent when it ends.
								tokenStop.Cancel();
							}
							catch (ObjectDisposedException)
							{
								// Disposed or null token: a fresh token and delay task are started
								// with the same steps.
								tokenStop = new CancellationTokenSource();

								stopMethodSetTask = System.Threading.Tasks.Task.Run(async () =>
									{
										while (true)
										{
											try
											{
												await System.Threading.Tasks.Task.Delay(1200, tokenStop.Token);
												break;
											}
											catch (OperationCanceledException)
											{
												tokenStop?.Dispose();
												tokenStop = new CancellationTokenSource();
											}
										}

										tokenStop?.Dispose();
										tokenStop = null;

										if (propSetHandlerDictionary != null)
										{
											propSetHandlerDictionary["set_StopMethodCurrentSelection"](currentStopMethodType);
										}
									});
							}
							catch (System.NullReferenceException)
							{
								tokenStop = new CancellationTokenSource();

								stopMethodSetTask = System.Threading.Tasks.Task.Run(async () =>
									{
										while (true)
										{
											try
											{
												await System.Threading.Tasks.Task.Delay(1200, tokenStop.Token);
												break;
											}
											catch (OperationCanceledException)
											{
												tokenStop?.Dispose();
												tokenStop = new CancellationTokenSource();
											}
										}

										tokenStop?.Dispose();
										tokenStop = null;

										if (propSetHandlerDictionary != null)
										{
											propSetHandlerDictionary["set_StopMethodCurrentSelection"](currentStopMethodType);
										}
									});
							}
						}
					}
				}
				else
				{
					userRadioButtonSelection = true;

					// Unlike the other two settings, a code-set stop value must be a
					// TemplateLabelInfoTextAndImage.
					TemplateUI.TemplateLabelInfoTextAndImage itemLabelInfoTextAndImage = (TemplateUI.TemplateLabelInfoTextAndImage)value;

					String currentValue = itemLabelInfoTextAndImage.ItemLabelText;

					if (propSetHandlerDictionary != null)
					{
						propSetHandlerDictionary["set_StopMethodCurrentSelection"](currentValue);
					}
					ChangeAndNotify(ref stopMethodCurrentSelection, value);
				}
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CommissioningStartingStoppingViewModel()
		{
			// Executing ItemSelectedCommand passes its parameter to OnItemSelectCommand.
			ItemSelectedCommand = new Xamarin.Forms.Command(new Action<object>(OnItemSelectCommand));
		}

		/// <summary>
		/// Routes a tapped item by type and label. A TemplateLabelAndInfoText whose label appears
		/// in startMethodData goes to the start method, any other goes to start at power-up, and a
		/// TemplateLabelInfoTextAndImage goes to the stop method. Null and other types are ignored.
		/// Example: with the default lists, the TXT_OFF item is not in startMethodData, so it sets
		/// StartAtPowerUpCurrentSelection.
		/// </summary>
		private void OnItemSelectCommand(Object obj)
		{
			TemplateUI.TemplateLabelAndInfoText value = obj as TemplateUI.TemplateLabelAndInfoText;

			if (value != null)
			{
				// Every entry of startMethodData must be a TemplateLabelAndInfoText, or the as
				// cast gives null and reading ItemLabelText throws.
				if (startMethodData.Where(arg => ((arg as TemplateUI.TemplateLabelAndInfoText).ItemLabelText.Equals(value.ItemLabelText))).FirstOrDefault() != null)
				{
					StartMethodCurrentSelection = value;
				}
				else
				{
					StartAtPowerUpCurrentSelection = value;
				}
			}
			else
			{
				TemplateUI.TemplateLabelInfoTextAndImage itemLabelInfoTextAndImage = obj as TemplateUI.TemplateLabelInfoTextAndImage;
				if (itemLabelInfoTextAndImage != null)
				{
					StopMethodCurrentSelection = itemLabelInfoTextAndImage;
				}
			}
		}

		/// <summary>
		/// Sets Dictionary with String as Key and GetProperty as value.
		/// </summary>
		public void SetDictionaryForPropertyHandlers<T>(Dictionary<String, PropertyHandler<T>> propHandlerDictionary)
		{
			// Generic dictionaries are not covariant, so this as cast gives a dictionary only when
			// T is Object; for any other T the field becomes null.
			this.propHandlerDictionary = propHandlerDictionary as Dictionary<String, PropertyHandler<Object>>;
		}

		/// <summary>
		/// Sets Dictionary with Set Property key and Object as token value.
		/// </summary>
		public void SetDictionaryForPropertyHandlers<T>(Dictionary<String, PropertySetHandler<T>> propHandlerDictionary)
		{
			// Same rule: for any T other than Object the field becomes null and every set handler
			// call is skipped.
			this.propSetHandlerDictionary = propHandlerDictionary as Dictionary<String, PropertySetHandler<Object>>;
		}

		/// <summary>
		/// Dispose Method
		/// </summary>
		public override void Dispose()
		{
			try
			{
				// Gathers every delay task started so far; each ends at least 1200 ms after its
				// last restart, so waiting lets pending picks reach the set handler.
				var tasks = new List<System.Threading.Tasks.Task>();

				if (startMethodSelectionSetTask != null)
				{
					tasks.Add(startMethodSelectionSetTask);
				}

				if (startPowerUpMethodSetTask != null)
				{
					tasks.Add(startPowerUpMethodSetTask);
				}

				if (stopMethodSetTask != null)
				{
					tasks.Add(stopMethodSetTask);
				}

				// WaitAll returns at once on an empty array; the extra 1000 ms pause follows on
				// every call.
				System.Threading.Tasks.Task.WaitAll(tasks.ToArray());
				System.Threading.Tasks.Task.Delay(1000).Wait();
			}
			catch (Exception ex)
			{
				// Any failure, including one thrown from a task's write and wrapped by WaitAll, is
				// only written to the console.
				Console.WriteLine("Exception occurred" + ex.Message);
			}
		}

	}
}
