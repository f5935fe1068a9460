namespace TalvaVo.TML {
    /// <summary>
    /// This class contains definotions of the constant values of the TML library.
    /// </summary>
    public sealed class TMLConstants {

        /// <summary>
        /// The maximum number of characters of a field's name. 
        /// </summary>
        public const int FIELD_NAME_LENGTH_CAPACITY = 30;

        /// <summary>
        /// The maximum number of byte of a field's value.
        /// </summary>
        public const int FIELD_VALUE_LENGTH_CAPACITY = 255;

        /// <summary>
        /// The maximum number of characters of a file name.
        /// </summary>
        public const int FILE_NAME_LENGTH_CAPACITY = 255;

        /// <summary>
        /// The maximum number of characters of a file path.
        /// </summary>
        public const int FILE_PATH_LENGTH_CAPACITY = 4095;
    }
}
