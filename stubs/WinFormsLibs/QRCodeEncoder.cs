// Stand-in for ThoughtWorks.QRCode (QRCodeEncoder), which no registry here serves. It hands on
// to QRCoder: the encode mode, version, scale and error correction set on it are honoured.
using System.Drawing;
using System.IO;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { ALPHA_NUMERIC, NUMERIC, BYTE }
        public enum ERROR_CORRECTION { L, M, Q, H }

        public ENCODE_MODE QRCodeEncodeMode { get; set; } = ENCODE_MODE.BYTE;
        public int QRCodeScale { get; set; } = 4;
        /// <summary>0 lets the smallest version that fits be chosen.</summary>
        public int QRCodeVersion { get; set; } = 7;
        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; } = ERROR_CORRECTION.M;

        public Bitmap Encode(string content)
        {
            var level = (QRCodeGenerator.ECCLevel)(int)QRCodeErrorCorrect;
            // BYTE forces byte mode; for NUMERIC and ALPHA_NUMERIC QRCoder uses that mode when the
            // text fits it, and byte mode otherwise
            using (var generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, level, QRCodeEncodeMode == ENCODE_MODE.BYTE, false, QRCodeGenerator.EciMode.Default, QRCodeVersion > 0 ? QRCodeVersion : -1))
            using (var png = new PngByteQRCode(data))
            using (var stream = new MemoryStream(png.GetGraphic(QRCodeScale)))
                return new Bitmap(stream);
        }
    }
}
