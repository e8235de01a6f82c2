/*
 * Groups three observable collections of field bus, EtherCAT system bus and engineering port
 * models under one object.
 */
using System.Collections.ObjectModel;
namespace SmartKeyPad.Model
{
    /// <summary>
    /// There is no constructor, so each collection stays null until a caller assigns it through its
    /// property, and reads return the same instance that was set.
    /// </summary>
    public class FieldBusDataModeli900
    {
        ObservableCollection<FieldBusModel> fieldbusCollection;
        ObservableCollection<SystembusEtherCATDataModel> systemBusEtherCATCollection;
        ObservableCollection<EngineeringPortModel> engineeringPortCollection;

        public ObservableCollection<FieldBusModel> FieldBusCollection
        {
            get { return fieldbusCollection; }
            set { fieldbusCollection = value; }
        }
        public ObservableCollection<SystembusEtherCATDataModel> SystembusEtherCatCollection
        {
            get { return systemBusEtherCATCollection; }
            set { systemBusEtherCATCollection = value; }
        }
        public ObservableCollection<EngineeringPortModel> EngineeringPortCollection
        {
            get { return engineeringPortCollection; }
            set { engineeringPortCollection = value; }
        }
    }
}
