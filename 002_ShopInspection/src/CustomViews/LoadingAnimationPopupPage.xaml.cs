/*
 * Popup that shows a loading animation with a caption supplied by the caller, bound to an empty
 * view model. Every override only forwards to PopupPage, so back-button and background-tap
 * handling are the base class's behaviour.
 */
using Rg.Plugins.Popup.Pages;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ShopInspection.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingAnimationPopupPage : PopupPage
    {
        LoadingAnimationPopupPageViewModel viewModel;
        public LoadingAnimationPopupPage(string loadingText)
        {
            viewModel = new LoadingAnimationPopupPageViewModel();
            this.BindingContext = viewModel;


            // InitializeComponent creates the named elements, so it must run before
            // LoadingAniLabel and LoadingAni are used.
            InitializeComponent();
            LoadingAniLabel.Text = loadingText;
            LoadingAni.Play();
            LoadingAni.IsVisible = true;
        }
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }
        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
        }
        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
        }
        protected override void OnDisappearingAnimationEnd()
        {
            base.OnDisappearingAnimationEnd();
        }
        protected override Task OnAppearingAnimationBeginAsync()
        {
            return base.OnAppearingAnimationBeginAsync();
        }
        protected override Task OnAppearingAnimationEndAsync()
        {
            return base.OnAppearingAnimationEndAsync();
        }
        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return base.OnDisappearingAnimationBeginAsync();
        }
        protected override Task OnDisappearingAnimationEndAsync()
        {
            return base.OnDisappearingAnimationEndAsync();
        }
        /// <summary>
        /// Returning the base result leaves it to PopupPage whether the back button dismisses this
        /// popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        /// <summary>
        /// This also leaves it to PopupPage whether tapping outside the popup closes it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }
    }
}
