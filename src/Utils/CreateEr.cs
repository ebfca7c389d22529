using QRCoder;
using System;
using System.Drawing;
using System.Media;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Net.Http.Headers;

namespace welmetix.Utils
{
    class CreateEr
    {
        //创建二维码
        public static System.Windows.Media.ImageSource Create(string url)
        {
            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q);
            QRCode qrcode = new QRCode(qrCodeData);
            Bitmap qrCodeImage = qrcode.GetGraphic(100);

            IntPtr hBitmap = qrCodeImage.GetHbitmap();

            ImageSource wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
     

            return wpfBitmap;
        }
    }
}
