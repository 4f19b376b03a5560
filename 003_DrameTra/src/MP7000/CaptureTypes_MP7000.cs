/*
 * Declares fixed integer codes for capture kinds, image formats and USB interface kinds.
 */
namespace MP7000
{
    public enum CaptureTypes
    {
        DocCap = 0,
        /// <summary>
        /// Values skip 1, 3, 4 and 6, so casting those integers yields values with no named member.
        /// </summary>
        SigCap_Type2 = 2,
        SigCap_Type5 = 5,
        SigCap_Type7 = 7,
        SigCap_Type8 = 8,
        SigCap_Type9 = 9
    }

    public enum SsiImageTypes
    {
        Unknown = 0,
        Jpeg = 1,
        /// <summary>
        /// No member has value 2.
        /// </summary>
        Bmp = 3,
        Tiff = 4
    }
    public enum usbBus
    {
        HID = 0, //HID IMAGE BULK 
        IMAGE = 1,
        BULK = 2
    }
}
