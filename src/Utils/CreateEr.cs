/*
 * Renders a string as a WPF QR code image, going through a GDI bitmap handle that has to be freed
 * explicitly.
 */
using QRCoder;
using System;
using System.Drawing;
using System.Media;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;

namespace welmetix.Utils
{
    class CreateEr
    {
        //释放GetHbitmap创建的GDI位图
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        //创建二维码
        public static System.Windows.Media.ImageSource Create(string url)
        {
            // ECC level Q with 100 pixels per module, so the image grows with the length of the
            // URL.
            using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
            using (QRCodeData qrCodeData = qrGenerator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q))
            using (QRCode qrcode = new QRCode(qrCodeData))
            using (Bitmap qrCodeImage = qrcode.GetGraphic(100))
            {
                IntPtr hBitmap = qrCodeImage.GetHbitmap();

                ImageSource wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
                // CreateBitmapSourceFromHBitmap copies the pixels, so the HBITMAP from GetHbitmap
                // can be deleted at once. Without DeleteObject, each call would leak a GDI handle.
                DeleteObject(hBitmap);

                return wpfBitmap;
            }
        }
    }
}
