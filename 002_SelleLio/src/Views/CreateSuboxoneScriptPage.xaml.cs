namespace SelleLio.Views
{
    using SelleLio.ViewModels;

    using Xamarin.Forms;

    /// <summary>
    /// Page that allows user to create a new script
    /// </summary>
    /// <seealso cref="SelleLio.Views.ModalPage" />
    public partial class CreateSuboxoneScriptPage : ModalPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateSuboxoneScriptPage"/> class.
        /// </summary>
        public CreateSuboxoneScriptPage()
        {
            // Loads the XAML layout and builds the named controls; any access to those controls
            // before this call finds them unset.
            this.InitializeComponent();
        }
    }
}
