using static Custom.CalriNo.LibraryCStruct;

namespace Custom.CalriNo
{
    /// <summary>
    /// Managed mirror of PrintImageStruct. The four fields are copied both ways without validation.
    /// </summary>
    public class PrintImageSettings
    {
        /* ------------------------------------------------------------------- */

        #region list of enum

        /// <summary>
        /// Print scale mode
        /// </summary>        
        public enum ImageScale : byte
        {
            /// <summary>
		    /// Original image size, don't scale
		    /// </summary>
		    IMAGE_SCALE_NONE = 0,       
            /// <summary>
		    /// scale to fit the paper width & height
		    /// </summary>
		    IMAGE_SCALE_TO_FIT = 1,     
            /// <summary>
		    /// Scaled by setting width, the height is scaled proportionally by the width
		    /// </summary>
		    IMAGE_SCALE_TO_WIDTH = 2    
        }
        /// <summary>
        /// Align Image on paper
        /// </summary>
        public enum ImageAlign : byte
        {
            /// <summary>
            /// Print image aligning output to left
            /// </summary>
            IMAGE_ALIGN_TO_LEFT = 0,
            /// <summary>
            /// Print image aligning output to center
            /// </summary>
            IMAGE_ALIGN_TO_CENTER = 1,
            /// <summary>
            /// Print image aligning output to right
            /// </summary>
            IMAGE_ALIGN_TO_RIGHT = 2
        };

        /// <summary>
        /// image conversion mode
        /// </summary>
        public enum ImageGRMode : byte
        {
            /// <summary>
            /// dithering mode
            /// </summary>
            IMAGE_GRMODE_DITHERING = 0,

            /// <summary>
            /// threshold mode
            /// </summary>
            IMAGE_GRMODE_THRESHOLD = 1
        }

        #region InputRawParameters Extra
        /// <summary>
        /// bit depth of raw input data
        /// </summary>
        public enum RAWBitDepth : byte
        {
            /// <summary>
            /// 1bit Monochromatic bitmap
            /// </summary>
            MONOCHROMATIC_1BIT = 0,
            /// <summary>
            /// 8 bit Greyscale bitmap
            /// </summary>
            GREYSCALE_8BIT = 1,
            /// <summary>
            /// 24 bit Rgb bitmap
            /// </summary>
            RGB_24BIT = 2
        }

        #endregion

        #endregion

        /* ------------------------------------------------------------------- */

        #region public members

        /*  printScaleMode  */
        public ImageScale PrintScaleMode { get; set; }

        /*  imageAlignMode  */
        public ImageAlign ImageAlignMode { get; set; }

        /*  leftMarginValue  */
        public uint LeftMarginValue { get; set; }

        /*  printScaleWidthValue  */
        public uint PrintScaleWidthValue { get; set; }

        #endregion

        /* ------------------------------------------------------------------- */

        #region Constructors

        public PrintImageSettings() 
        {
            // Defaults are left alignment, no margin, no scale width and no scaling. Per the
            // IMAGE_SCALE_TO_WIDTH description, PrintScaleWidthValue gives the target width in
            // that mode.
            ImageAlignMode = ImageAlign.IMAGE_ALIGN_TO_LEFT;
            LeftMarginValue = 0;
            PrintScaleWidthValue = 0;
            PrintScaleMode = ImageScale.IMAGE_SCALE_NONE;
        }

        /// <summary>
        /// Values are taken from the native struct as they are. An enum number with no named member
        /// is kept and ToString prints it as a number.
        /// </summary>
        internal PrintImageSettings(PrintImageStruct printImageStruct)
        {
            ImageAlignMode = printImageStruct.imageAlignMode;
            LeftMarginValue = printImageStruct.leftMarginValue;
            PrintScaleWidthValue = printImageStruct.printScaleWidthValue;
            PrintScaleMode = printImageStruct.printScaleMode;
        }
        #endregion

        /* ------------------------------------------------------------------- */

        #region Set Image Settings

        internal PrintImageStruct ToPrintImageStruct()
        {
            // Inverse of the struct constructor. Any change to the field set must be made in both
            // places.
            var structToset = new PrintImageStruct
            {
                imageAlignMode = ImageAlignMode,
                leftMarginValue = LeftMarginValue,
                printScaleWidthValue = PrintScaleWidthValue,
                printScaleMode = PrintScaleMode
            };
            return structToset;
        }

        #endregion

        /// <summary>
        /// Pairs are joined without separators, and their order differs from the property
        /// declaration order.
        /// </summary>
        public override string ToString()
        {
            string Msg;

            Msg = "<ImageAlignMode>:" + ImageAlignMode.ToString();
            Msg = Msg + "<PrintScaleMode>:" + PrintScaleMode.ToString();
            Msg = Msg + "<PrintScaleWidthValue>:" + PrintScaleWidthValue.ToString();
            Msg = Msg + "<LeftMarginValue>:" + LeftMarginValue.ToString();
            return Msg;
        }
    }

}
