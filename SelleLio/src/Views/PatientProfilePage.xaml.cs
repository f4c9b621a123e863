/*
 * Code-behind for the patient profile page, which takes its view model from the BindingContext and
 * reads the patient dashboard through it. After the XAML is loaded, the constructor subscribes to
 * dashboard changes so the colour swatch canvas repaints, and makes the phone and email labels
 * tappable so they open the dialler or mail app. The swatch is drawn with SkiaSharp as a bordered
 * rounded rectangle, with the sample schedule enum turned into a colour. Helpers draw a rhombus,
 * build a two-line data template and look up value converters in page resources first, then
 * application resources.
 */
using System;
using System.Reflection;
using SelleLio.Models;
using SelleLio.ViewModels;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelleLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PatientProfilePage : ContentPage
	{
        /// <summary>
        /// Cast with 'as', so this is null whenever the BindingContext is not a
        /// PatientProfilePageViewModel; nothing is cached, so every handler sees the current
        /// context.
        /// </summary>
        public PatientProfilePageViewModel ViewModel
        {
            get
            {
                return this.BindingContext as PatientProfilePageViewModel;
            }
        }


        public PatientProfilePage()
        {
            // Must run first: it creates the named labels and canvas used below. The next
            // statement also needs the BindingContext to already hold a
            // PatientProfilePageViewModel, or ViewModel is null.
            InitializeComponent();

            // The sample schedule colour comes with the dashboard, so the canvas is painted again
            // when it arrives.
            ViewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(PatientProfilePageViewModel.PatientDashboard))
                    sampleScheduleColourCanvas.InvalidateSurface();
            };

            // The number is read when the label is tapped, not when the page is built, so it
            // reflects the latest dashboard. Spaces are stripped, so "01234 567890" becomes
            // "tel:01234567890"; a number that is empty after stripping opens nothing.
            homePhoneLabel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    string phone = ViewModel.PatientDashboard.Demographics.HomePhone.Replace(" ", string.Empty);
                    if (phone.Length > 0)
                        await Launcher.TryOpenAsync(new Uri("tel:" + phone));
                })
            });

            otherPhoneLabel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    string phone = ViewModel.PatientDashboard.Demographics.MobileOtherPhone.Replace(" ", string.Empty);
                    if (phone.Length > 0)
                        await Launcher.TryOpenAsync(new Uri("tel:" + phone));
                })
            });

            pharmacyPhoneLabel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    string phone = ViewModel.PatientDashboard.Pharmacy.Phone.Replace(" ", string.Empty);
                    if (phone.Length > 0)
                        await Launcher.TryOpenAsync(new Uri("tel:" + phone));
                })
            });

            // Unlike the phone handlers, the address is used as stored with no spaces removed; an
            // empty address opens nothing.
            emailLabel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    string email = ViewModel.PatientDashboard.Demographics.EmailAddress;
                    if (email.Length > 0)
                        await Launcher.TryOpenAsync(new Uri("mailto:" + email));
                })
            });
        }

        /// <summary>
        /// Returns before Clear when there is no dashboard, schedule or colour, so the surface is
        /// left untouched until a dashboard with a colour arrives and triggers another repaint.
        /// </summary>
        void OnSampleScheduleColourPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            var model = ViewModel?.PatientDashboard;

            if (model == null || model.SampleSchedule == null || !model.SampleSchedule.SampleScheduleColour.HasValue)
                return;

            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;
            canvas.Clear();

            // Draw a rounded rectangle around the image
            float strokeWidth = 1;
            SKPaint borderPaint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = SKColors.Black,
                StrokeWidth = strokeWidth
            };
            SKPaint solidFillPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = GetSampleScheduleColour(ViewModel.PatientDashboard.SampleSchedule.SampleScheduleColour).ToSKColor()
            };

            SKPath path = new SKPath();
            path.MoveTo(0, 0);
            // The rectangle is inset by half the stroke width so the 1-unit border, centred on the
            // path, stays inside the canvas: on a 40-wide canvas it runs from 0.5 to 39.5. Both
            // corner radii are 4.
            path.AddRoundRect(new SKRect(strokeWidth / 2, strokeWidth / 2, info.Width - strokeWidth / 2, info.Height - strokeWidth / 2), 4, 4);
            path.Close();

            // Fill first and border second, so the outline sits on top of the fill.
            canvas.DrawPath(path, solidFillPaint);
            canvas.DrawPath(path, borderPaint);

            // The path and paints wrap native Skia objects and are released once drawing is done.
            path.Dispose();
            solidFillPaint.Dispose();
            borderPaint.Dispose();
        }

        /// <summary>
        /// A null value gives white. Aqua, Rose and Plum get fixed hex values. Every other member
        /// is found by reflection as the static Color field with the same name as the enum member.
        /// If no such field exists, GetRuntimeField returns null and the GetValue call throws.
        /// </summary>
        Xamarin.Forms.Color GetSampleScheduleColour(SampleScheduleColor? sampleScheduleColor)
        {
            var colour = Xamarin.Forms.Color.White;

            if (!sampleScheduleColor.HasValue)
                return colour;

            // Because Xamarin colours don't correspond with the actual colors, map the enum to the actual colour
            if (sampleScheduleColor.HasValue)
            {
                switch (sampleScheduleColor)
                {
                    case SampleScheduleColor.Aqua:
                        colour = Xamarin.Forms.Color.FromHex("BC02B4FF");
                        break;
                    case SampleScheduleColor.Rose:
                        colour = Xamarin.Forms.Color.FromHex("BCFF0080");
                        break;
                    case SampleScheduleColor.Plum:
                        colour = Xamarin.Forms.Color.FromHex("BC703270");
                        break;
                    default:
                        colour = (Xamarin.Forms.Color)typeof(Xamarin.Forms.Color).GetRuntimeField(sampleScheduleColor.ToString()).GetValue(null);
                        break;
                }
            }

            return colour;
        }

        /// <summary>
        /// The vertices are the midpoints of the four edges: on a 40×20 canvas they are (0,10),
        /// (20,0), (40,10) and (20,20). The shape is filled with the given colour and outlined in
        /// cornflower blue.
        /// </summary>
        void PaintRhombus(object sender, SKPaintSurfaceEventArgs args, SKColor color)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;
            canvas.Clear();

            // Draw a rhombus around the image
            SKPaint borderPaint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = SKColors.CornflowerBlue,
                StrokeWidth = 1
            };
            SKPaint solidFillPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = color
            };

            SKPath path = new SKPath();
            path.MoveTo(0, info.Height * 0.5f);
            path.LineTo(info.Width * 0.5f, 0);
            path.LineTo(info.Width, info.Height * 0.5f);
            path.LineTo(info.Width * 0.5f, info.Height);
            path.Close();

            canvas.DrawPath(path, solidFillPaint);
            canvas.DrawPath(path, borderPaint);
        }

        private DataTemplate CreateProfileItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout();

                var firstLabel = new Label();
                firstLabel.SetBinding(Label.FormattedTextProperty,
                    new Binding("TheText1", converter: FindConverter("StringToFormattedTextConverter")));
                firstLabel.Margin = new Thickness(15, 0, 5, -5);
                layout.Children.Add(firstLabel);

                var secondLabel = new Label();
                secondLabel.SetBinding(Label.FormattedTextProperty,
                    new Binding("TheText2", converter: FindConverter("StringToFormattedTextConverter")));
                secondLabel.Margin = new Thickness(15, -5, 5, 5);
                layout.Children.Add(secondLabel);

                return layout;
            });
        }

        /// <summary>
        /// Page resources take precedence over application resources. The result is null when the
        /// key is missing in both, or when the stored value is not an IValueConverter, and the
        /// binding then runs without a converter.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value as IValueConverter;
            }

            var application = Application.Current;
            if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out value))
            {
                return value as IValueConverter;
            }

            return null;
        }
    }
}
