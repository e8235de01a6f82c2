using System.Windows.Input;
using System.Collections.ObjectModel;
using MvvmHelpers;
using SmartKeyPad.UI;
using Xamarin.Forms;
using SmartKeyPad.Service;
using System.Collections.Generic;
using SmartKeyPad.Utility;

namespace SmartKeyPad.PresentationLayer.ViewModel
{
    /// <summary>
    /// View model for choosing the mains voltage; reads go through myHandlerDictionary and writes
    /// through propSetHandlerDictionary.
    /// </summary>
    public class CommissioningMainsVoltageViewModel : Model.SmartKeyPadBaseModel
    {
        private Dictionary<string, Utility.PropertyHandler<object>> myHandlerDictionary;
        private Dictionary<string, Utility.PropertySetHandler<object>> propSetHandlerDictionary;
        private TemplateBaseClass currentMainsVoltage;
        private ObservableCollection<TemplateBaseClass> itemList;
        private ICommand itemSelectedCommand;

        /// <summary>
        /// Receive Collection of PropertyHandlers from to Control ,the current item is set
        /// </summary>
        /// <param name="mainsVoltDict"></param>
        public void SetDictionaryForMainsVoltage<T>(Dictionary<string, PropertyHandler<T>> mainsVoltDict)
        {
            // Overload for getter handlers; the as cast gives null unless T is object.
            myHandlerDictionary = mainsVoltDict as Dictionary<string, PropertyHandler<object>>;
        }
        /// <summary>
        /// Set Dictionary of PropertySetHandlers for the mains voltage selection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="mainsSetDictionary"></param>
        public void SetDictionaryForMainsVoltage<T>(Dictionary<string, PropertySetHandler<T>> mainsSetDictionary)
        {
            // Overload for setter handlers; when this is null, the selection is shown on screen
            // but not passed on.
            propSetHandlerDictionary = mainsSetDictionary as Dictionary<string, PropertySetHandler<object>>;
        }
        /// <summary>
        /// item selected command 
        /// </summary>
        public ICommand ItemSelectedCommand
        {
            get
            {
                return itemSelectedCommand;
            }
            set
            {
                if (itemSelectedCommand != value)
                {
                    ChangeAndNotify(ref itemSelectedCommand, value);
                }
            }
        }
        /// <summary>
        /// Receive the Collection of MainsVoltageList.
        /// </summary>
        public ObservableCollection<TemplateBaseClass> MainsVoltageList
        {
            get
            {
                // Each read takes the list from the handler, so the setter's value is replaced on
                // the next read.
                itemList = myHandlerDictionary["MainsVoltageList"]() as ObservableCollection<TemplateBaseClass>;
                return itemList;
            }
            set
            {
                ChangeAndNotify(ref itemList, value);
            }
        }
        /// <summary>
        /// Receive the Collection of CurrentMainVoltageSelected.
        /// </summary>
        public TemplateBaseClass CurrentMainVoltageSelected
        {
            get
            {
                currentMainsVoltage = myHandlerDictionary["CurrentMainVoltageSelected"]() as TemplateBaseClass;
                return currentMainsVoltage;
            }
            set
            {
                // The value must be a TemplateLabelText; any other type throws an
                // InvalidCastException before anything is stored.
                string mainVoltSelected = ((TemplateLabelText)value).ItemLabelText;
                if (propSetHandlerDictionary != null)
                    propSetHandlerDictionary["CurrentMainVoltageSelected"](mainVoltSelected);
                ChangeAndNotify(ref currentMainsVoltage, (TemplateLabelText)value);
            }
        }
        /// <summary>
        /// Constructor of CommissioningMainsVoltageViewModel to notify view to page onItemSelectedCommand
        /// </summary>
        public CommissioningMainsVoltageViewModel()
        {
            ItemSelectedCommand = new Command(onItemSelectedCommand);
        }
        /// <summary>
        /// To update the current MainsVoltage and effect on UI
        /// </summary>
        /// <param name="obj"></param>
        private void onItemSelectedCommand(object obj)
        {
            var mainsVoltSelected = obj as TemplateLabelText;
            // A tap on the current voltage is ignored so the set handler is not called again. A
            // null or non-TemplateLabelText argument throws here.
            if (mainsVoltSelected.ItemLabelText != ((TemplateLabelText)CurrentMainVoltageSelected).ItemLabelText)
            {
                CurrentMainVoltageSelected = mainsVoltSelected;

            }
        }
    }
}
