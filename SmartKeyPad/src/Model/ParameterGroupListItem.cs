/*
 * One row of a parameter group list, holding a name, sub-name, value text, address, image and edit
 * type. The image, editability and three display labels raise change notifications through
 * ChangeAndNotify. EditType, LabelAddress, Address and ParameterType are plain and raise none.
 * AccessProtectionValueSet groups a writability flag, an image and an edit type as one value.
 */
namespace SmartKeyPad.Model
{
    using SmartKeyPad.Model.Parser;

    public class ParameterGroupListItem : SmartKeyPadBaseModel
    {
        private ParameterEditType editType;
        private string imageName;
        private bool isEditable;
        private string labelParameterSubName;
        private string labelParameterValue;
        private string labelParameterName;
        private string labelAddress;
        private string address;
        private ParameterTypes parameterType;

        public ParameterGroupListItem()
        {
        }

        /// <summary>
        /// Copies every property except ParameterType, which keeps its default. A null source gives
        /// an item with default values.
        /// </summary>
        public ParameterGroupListItem(ParameterGroupListItem parameterGroupList)
        {
            if (parameterGroupList != null)
            {
                LabelParameterSubName = parameterGroupList.LabelParameterSubName;
                LabelParameterValue = parameterGroupList.LabelParameterValue;
                LabelParameterName = parameterGroupList.LabelParameterName;
                LabelAddress = parameterGroupList.LabelAddress;
                IsEditable = parameterGroupList.IsEditable;
                Address = parameterGroupList.Address;
                ImageName = parameterGroupList.ImageName;
                EditType = parameterGroupList.EditType;
            }
        }

        public ParameterEditType EditType
        {
            get => editType;
            set => editType = value;
        }

        public string ImageName
        {
            get => imageName;
            set => ChangeAndNotify(ref imageName, value, "ImageName");
        }

        public bool IsEditable
        {
            get => isEditable;

            set => ChangeAndNotify(ref isEditable, value, "IsEditable");
        }

        public string LabelParameterSubName
        {
            get => labelParameterSubName;

            set => ChangeAndNotify(ref labelParameterSubName, value, "LabelParameterSubName");
        }

        public string LabelParameterValue
        {
            get => labelParameterValue;

            set => ChangeAndNotify(ref labelParameterValue, value, "LabelParameterValue");
        }

        public string LabelParameterName
        {
            get => labelParameterName;

            set => ChangeAndNotify(ref labelParameterName, value, "LabelParameterName");
        }

        public string LabelAddress
        {
            get => labelAddress;
            set => labelAddress = value;
        }

        public string Address
        {
            get => address;

            set => address = value;
        }

        public ParameterTypes ParameterType
        {
            get => parameterType;

            set => parameterType = value;
        }
    }

    /// <summary>
    /// Being a struct, it is copied on assignment. A default instance has IsWritable false, no
    /// image and the default edit type.
    /// </summary>
    public struct AccessProtectionValueSet
    {
        public bool IsWritable { get; set; }

        public string ImageToSet { get; set; }

        public ParameterEditType EditTypeToSet { get; set; }
    }
}
