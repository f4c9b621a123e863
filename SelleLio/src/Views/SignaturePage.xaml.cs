/*
 * Hosts a signature pad in a modal page and links it to its view model. Pad events make the save
 * command re-check whether it can run. The bound view model receives two delegates: one that turns
 * the drawing into PNG bytes, and one that reports whether anything is drawn.
 */
using SelleLio.ViewModels;
using SelleLio.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePage : ModalPage
    {
        public SignaturePageViewModel ViewModel => BindingContext as SignaturePageViewModel;

        public SignaturePage()
        {
            InitializeComponent();

            // Each finished stroke or clear changes whether a signature exists, so the save
            // command's availability is refreshed on both.
            signatureView.SignaturePadCanvas.StrokeCompleted += SignaturePadCanvas_StrokeCompleted;
            signatureView.SignaturePadCanvas.Cleared += SignaturePadCanvas_Cleared;
        }

        private void SignaturePadCanvas_Cleared(object sender, EventArgs e)
        {
            ViewModel.SaveCommand.RaiseCanExecuteChanged();
        }

        private void SignaturePadCanvas_StrokeCompleted(object sender, EventArgs e)
        {
            ViewModel.SaveCommand.RaiseCanExecuteChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var viewModel = (SignaturePageViewModel) BindingContext;

            // A null binding context gets no delegates.
            if (viewModel == null)
            {
                return;
            }

            viewModel.SignatureFromStream = async () =>
            {
                // With no points drawn, the delegate yields null instead of an image.
                if (signatureView.Points.Count() <= 0) return await Task.Run(() =>
                {
                    return null as byte[];
                });

                // The stream is disposed once its bytes have been read.
                using (Stream stream = await signatureView.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png,
                   Color.Black, Color.White, false, true))
                {
                    return await ImageConverter.ReadFully(stream);
                }
            };

            // Evaluated on each call, so it reflects the pad's current points.
            viewModel.HasSignature = () => signatureView.Points.Count() > 0;
        }
    }
}
