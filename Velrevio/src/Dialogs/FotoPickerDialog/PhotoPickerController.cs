/*
 * Opens a fresh picker view and view model in the top layer on each ChangePhoto call. Browse reads
 * the chosen file and crops it to a square. Save closes the view and passes the PNG bytes to the
 * caller's command. Cancel only closes.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Prism.Commands;
using Velrevio.Common;

namespace Velrevio.Dialogs.FotoPickerDialog
{
    /// <summary>
    /// Lets the user pick a picture file, shows it cut to a centred square of PhotoSize pixels,
    /// and hands the PNG bytes of that square to the caller's save command.
    /// </summary>
    public class PhotoPickerController
    {
        private const string DIALOG_REGION = "TopLayerRegion";
        private const int PhotoSize = 128;
        private readonly IRegionService regionService;
        private PhotoPickerView view;

        public PhotoPickerController(IRegionService regionService)
        {
            this.regionService = regionService;
        }

        public void ChangePhoto(DelegateCommand<byte[]> savePhotoCommand)
        {
            var viewModel = new PhotoPickerViewModel();
            view = new PhotoPickerView();
            viewModel.BrowseCommand = new DelegateCommand(() =>
            {
                var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif" };
                if (dialog.ShowDialog() == true)
                    viewModel.Photo = Crop(File.ReadAllBytes(dialog.FileName));
            });
            viewModel.SaveCommand = new DelegateCommand(() =>
            {
                regionService.DeactivateView(view, DIALOG_REGION);
                // If no photo was picked, Save just closes without calling the caller. Photo only
                // ever comes from Crop, so the cast holds.
                if (viewModel.Photo != null) savePhotoCommand.Execute(Encode((BitmapSource)viewModel.Photo));
            });
            viewModel.CancelCommand = new DelegateCommand(() => regionService.DeactivateView(view, DIALOG_REGION));
            regionService.ActivateView(view, DIALOG_REGION, viewModel);
        }

        private static BitmapSource Crop(byte[] picture)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = new MemoryStream(picture);
            // OnLoad decodes the whole stream during EndInit, so the pixel sizes are ready on the
            // next lines.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            // The shorter edge sets the square. For a 300x200 image, side is 200 and the crop
            // starts at (50, 0).
            int side = Math.Min(image.PixelWidth, image.PixelHeight);
            var square = new CroppedBitmap(image, new Int32Rect((image.PixelWidth - side) / 2, (image.PixelHeight - side) / 2, side, side));
            // Scales the square to PhotoSize. With a side of 200 the factor is 128/200 = 0.64, and
            // a 64-pixel side is doubled instead.
            return new TransformedBitmap(square, new ScaleTransform((double)PhotoSize / side, (double)PhotoSize / side));
        }

        private static byte[] Encode(BitmapSource photo)
        {
            var encoder = new PngBitmapEncoder();
            // Writes the photo as a single PNG frame.
            encoder.Frames.Add(BitmapFrame.Create(photo));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }
    }

    public class PhotoPickerViewModel : ViewModel
    {
        private ImageSource _Photo;
        public ImageSource Photo
        {
            get { return _Photo; }
            set { if (_Photo != value) { _Photo = value; OnPropertyChanged("Photo"); } }
        }

        public ICommand BrowseCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand CancelCommand { get; set; }
    }
}
