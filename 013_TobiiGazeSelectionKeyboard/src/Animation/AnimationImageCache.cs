/*
 * Builds one preview bitmap per keyboard page for a layout and caches them on disk, in a folder
 * named from the layout identifier and the display size in device-independent units. GetPreviews
 * first reads that folder and returns its bitmaps only when their count matches the page count.
 * Otherwise it disposes what was read, renders every page through an off-screen WPF view, and
 * rewrites the folder. Rendering writes the page's row count into the static
 * KeyboardSizeCalculator, so it shares that state with the rest of the keyboard. After
 * DisableRealRendering, every later call returns an empty collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Keyboard.ViewModels;
using Tobii.GazeSelection.Keyboard.Views;

namespace Tobii.GazeSelection.Keyboard.Animation
{
    public static class AnimationImageCache
    {
        private const string BitmapFileExtension = ".bmp";
        private const string PagePreviewFolder = "PagePreviews";

        /// <summary>
        /// Once set, nothing here clears it, so the switch lasts for the rest of the process.
        /// </summary>
        private static bool realRenderingDisabled;

        public static ObservableCollection<Bitmap> DummyPreviews
        {
            get
            {
                // Each read creates a new empty collection, so callers never share one instance.
                return new ObservableCollection<Bitmap>();
            }
        }

        public static ObservableCollection<Bitmap> GetPreviews(string layoutIdentifier, IEnumerable<KeyboardPageViewModel> pages, IDisplayAreaProvider displayAreaProvider)
        {
            if (realRenderingDisabled)
            {
                return DummyPreviews;
            }

            // Copies the pages so the sequence is enumerated once, then both counted and iterated.
            var keyboardPages = new List<KeyboardPageViewModel>(pages);

            var fileBitmaps = ReadPreviewsFromFile(layoutIdentifier, displayAreaProvider.DiuWidth, displayAreaProvider.DiuHeight);
            // A count mismatch means the cache is stale. For example, 3 stored files for 4 pages
            // forces a full re-render. An empty folder matches only a layout with zero pages.
            if (fileBitmaps != null && fileBitmaps.Count == keyboardPages.Count)
            {
                return fileBitmaps;
            }

            // A Bitmap loaded from a file keeps that file locked until it is disposed. Disposing
            // here lets SavePreviewsToFiles delete the folder.
            if (fileBitmaps != null)
            {
                foreach (Bitmap staleBitmap in fileBitmaps)
                {
                    staleBitmap.Dispose();
                }
            }

            fileBitmaps = new ObservableCollection<Bitmap>();
            foreach (KeyboardPageViewModel page in keyboardPages)
            {
                fileBitmaps.Add(RenderKeyboardPageToImage(page, displayAreaProvider));
            }

            SavePreviewsToFiles(fileBitmaps, layoutIdentifier, displayAreaProvider.DiuWidth, displayAreaProvider.DiuHeight);

            return fileBitmaps;
        }

        public static void DisableRealRendering()
        {
            realRenderingDisabled = true;
        }

        private static ObservableCollection<Bitmap> ReadPreviewsFromFile(string layoutIdentifier, double width, double height)
        {
            // Only '/' is replaced, so the identifier cannot add a subfolder level through that
            // character.
            layoutIdentifier = layoutIdentifier.Replace('/','_');
            // For example, layout "en/abc" at 1280 by 720 becomes the folder "en_abc_1280x720"
            // under PagePreviews. SavePreviewsToFiles builds the same name.
            var filesAndDirectoryName = Path.Combine(SettingsStorageHandler.DefaultSettingsFileDirectoryName, PagePreviewFolder, layoutIdentifier + "_" + width + "x" + height);
            if (!Directory.Exists(filesAndDirectoryName))
            {
                return null;
            }

            var bitmaps = new ObservableCollection<Bitmap>();
            int index = 0;
            string fileName = Path.Combine(filesAndDirectoryName, index + BitmapFileExtension);
            // Reads 0.bmp, 1.bmp and so on, and stops at the first missing index. Files after a
            // gap are ignored.
            while (File.Exists(fileName))
            {
                bitmaps.Add(new Bitmap(Path.Combine(filesAndDirectoryName, index + BitmapFileExtension)));

                ++index;
                fileName = Path.Combine(filesAndDirectoryName, index + BitmapFileExtension);
            }

            return bitmaps;
        }

        private static void SavePreviewsToFiles(IList<Bitmap> pagePreviews, string layoutIdentifier, double width, double height)
        {
            layoutIdentifier = layoutIdentifier.Replace('/', '_');
            var filesAndDirectoryName = Path.Combine(SettingsStorageHandler.DefaultSettingsFileDirectoryName, PagePreviewFolder, layoutIdentifier + "_" + width + "x" + height);
            if (Directory.Exists(filesAndDirectoryName))
            {
                // Deletes the whole folder so files with higher indices from an earlier, larger
                // page set cannot be read back later.
                Directory.Delete(filesAndDirectoryName, true);
            }

            Directory.CreateDirectory(filesAndDirectoryName);

            for (int i = 0; i < pagePreviews.Count; i++)
            {
                // The index-based names match the sequence that ReadPreviewsFromFile reads.
                pagePreviews[i].Save(Path.Combine(filesAndDirectoryName, i + BitmapFileExtension));
            }
        }

        private static Bitmap RenderKeyboardPageToImage(KeyboardPageViewModel page, IDisplayAreaProvider displayAreaProvider)
        {
            // The calculator is static, so Rows must be set for this page before the page is sized
            // and before KeyboardPageWidth and KeyboardPageHeight are read.
            KeyboardSizeCalculator.Rows = page.Rows;
            page.UpdateKeyboardSize(false);

            using (var keyboardPageView = new KeyboardPageView())
            {
                keyboardPageView.DataContext = page;
                
                // set the size of the keyboard based on the other known sizes
                keyboardPageView.Width = KeyboardSizeCalculator.KeyboardPageWidth;
                keyboardPageView.Height = KeyboardSizeCalculator.KeyboardPageHeight;
                
                // do the manual layout on the keyboard page
                keyboardPageView.Measure(new System.Windows.Size(keyboardPageView.Width, keyboardPageView.Height));
                keyboardPageView.Arrange(new Rect(0, 0, keyboardPageView.Width, keyboardPageView.Height));
                keyboardPageView.UpdateLayout();

                // Physical pixels per device-independent unit, rounded to two decimals. For
                // example, 2880 / 1920 gives 1.5. The width ratio is also used for height.
                var widthScalingFactor = Math.Round(displayAreaProvider.PixelWidth / displayAreaProvider.DiuWidth, 2);

                // render the keyboardPageView
                var renderTargetBitmap = new RenderTargetBitmap((int)(keyboardPageView.Width * widthScalingFactor), (int)(keyboardPageView.Height * widthScalingFactor), 96 * widthScalingFactor, 96 * widthScalingFactor, PixelFormats.Pbgra32);
                renderTargetBitmap.Render(keyboardPageView);

                renderTargetBitmap.Freeze();

                // RenderTargetBitmap.Width is in device-independent units (1200 pixels at 144 DPI
                // is 800). Multiplying by the factor again gives 1200 pixels.
                var scaledBitmap = new Bitmap((int)(renderTargetBitmap.Width * widthScalingFactor), (int)(renderTargetBitmap.Height * widthScalingFactor));
                using (Graphics scaledBitmapGraphics = Graphics.FromImage(scaledBitmap))
                using (var brush = new SolidBrush(System.Drawing.Color.Red))
                {
                    // Red is painted first, so any area the page image leaves uncovered shows red.
                    scaledBitmapGraphics.FillRectangle(brush, 0, 0, (int)(renderTargetBitmap.Width * widthScalingFactor), (int)(renderTargetBitmap.Height * widthScalingFactor));
                    using (Image pageImage = BitmapSourceToGdi(renderTargetBitmap))
                    {
                        scaledBitmapGraphics.DrawImage(pageImage, 0, 0, (int)(renderTargetBitmap.Width * widthScalingFactor), (int)(renderTargetBitmap.Height * widthScalingFactor));
                    }
                }

                // The caller owns this bitmap. It ends up in the returned collection and in the
                // saved files.
                return scaledBitmap;
            }
        }
        
        /// <summary>
        /// Converts a WPF bitmap to a GDI+ image by encoding it as BMP into memory and decoding it
        /// with Image.FromStream.
        /// </summary>
        private static Image BitmapSourceToGdi(BitmapSource image)
        {
            using (var outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(image));
                enc.Save(outStream);
                outStream.Flush();

                return Image.FromStream(outStream);
            }
        }
    }
}
