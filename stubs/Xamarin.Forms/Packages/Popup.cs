// Stand-in for Rg.Plugins.Popup (popup pages and their navigation stack): no rendering; push/remove run the page's lifecycle and animation hooks in the library's order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));

        public PopupPage()
        {
            BackgroundColor = Color.FromHex("#80000000");
            Animation = new ScaleAnimation();
        }

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        internal Task DisappearingTransactionTask;

        // Rg's default: a back press closes the popup. Host entry point: the inherited Page.SendBackButtonPressed();
        // false means the host removes the popup (PopupNavigation.Instance.RemovePageAsync).
        protected override bool OnBackButtonPressed() => false;

        /// <summary>
        /// Always true here, unlike Rg.Plugins.Popup, which returns its
        /// CloseWhenBackgroundIsClicked property; that property defaults to true but can be turned
        /// off, and this stub does not have it.
        /// </summary>
        protected virtual bool OnBackgroundClicked() => true;

        protected virtual void OnAppearingAnimationBegin() { }
        protected virtual void OnAppearingAnimationEnd() { }
        protected virtual void OnDisappearingAnimationBegin() { }
        protected virtual void OnDisappearingAnimationEnd() { }
        protected virtual Task OnAppearingAnimationBeginAsync() => Task.CompletedTask;
        protected virtual Task OnAppearingAnimationEndAsync() => Task.CompletedTask;
        protected virtual Task OnDisappearingAnimationBeginAsync() => Task.CompletedTask;
        protected virtual Task OnDisappearingAnimationEndAsync() => Task.CompletedTask;

        // The animation itself is not rendered; only the hooks around it run.
        internal async Task AppearingAnimation()
        {
            OnAppearingAnimationBegin();
            await OnAppearingAnimationBeginAsync();
            OnAppearingAnimationEnd();
            await OnAppearingAnimationEndAsync();
        }

        internal async Task DisappearingAnimation()
        {
            OnDisappearingAnimationBegin();
            await OnDisappearingAnimationBeginAsync();
            OnDisappearingAnimationEnd();
            await OnDisappearingAnimationEndAsync();
        }

        // Host entry point: a tap outside the popup's content. Returns true when the popup was removed.
        public bool SendBackgroundClick()
        {
            if (!OnBackgroundClicked() || !PopupNavigation.Instance.PopupStack.Contains(this))
                return false;
            PopupNavigation.Instance.RemovePageAsync(this);
            return true;
        }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>
    /// Rg.Plugins.Popup's interface also declares PopAllAsync and the Pushing, Pushed, Popping and
    /// Popped events, which are absent here.
    /// </summary>
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        [Obsolete("Use PopupNavigation.Instance.PushAsync")]
        public static Task PushAsync(PopupPage page, bool animate = true) => Instance.PushAsync(page, animate);

        [Obsolete("Use PopupNavigation.Instance.PopAsync")]
        public static Task PopAsync(bool animate = true) => Instance.PopAsync(animate);

        [Obsolete("Use PopupNavigation.Instance.RemovePageAsync")]
        public static Task RemovePageAsync(PopupPage page, bool animate = true) => Instance.RemovePageAsync(page, animate);
    }

    // Runs on the caller's thread (the UI thread); the returned tasks complete once the popup has appeared / is gone.
    internal sealed class PopupNavigationImpl : IPopupNavigation
    {
        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack { get { lock (stack) return stack.ToArray(); } }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (stack)
            {
                if (stack.Contains(page))
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                stack.Add(page);
            }
            return Show(page, animate);
        }

        static async Task Show(PopupPage page, bool animate)
        {
            // The page underneath gets no OnDisappearing.
            page.Parent = Application.Current?.MainPage;
            page.SendAppearing();
            if (animate) await page.AppearingAnimation();
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage top;
            lock (stack)
            {
                if (stack.Count == 0) throw new IndexOutOfRangeException("No Page in PopupStack");
                top = stack[stack.Count - 1];
            }
            return RemovePageAsync(top, animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null) throw new InvalidOperationException("Page can not be null");
            var done = new TaskCompletionSource();
            lock (stack)
            {
                if (!stack.Contains(page))
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                if (page.DisappearingTransactionTask != null) return page.DisappearingTransactionTask;
                page.DisappearingTransactionTask = done.Task;
            }
            _ = Hide(page, animate, done);
            return done.Task;
        }

        async Task Hide(PopupPage page, bool animate, TaskCompletionSource done)
        {
            Exception error = null;
            try
            {
                if (animate) await page.DisappearingAnimation();
                page.SendDisappearing();
                page.Parent = null;
            }
            catch (Exception e) { error = e; }
            lock (stack) stack.Remove(page);
            page.DisappearingTransactionTask = null;
            if (error == null) done.SetResult(); else done.SetException(error);
        }
    }
}

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    /// <summary>
    /// Empty here, unlike Rg.Plugins.Popup, whose interface declares Preparing, Disposing,
    /// Appearing and Disappearing and calls them on push and remove, so no animation object ever
    /// runs here.
    /// </summary>
    public interface IPopupAnimation { }
}

namespace Rg.Plugins.Popup.Enums
{
    /// <summary>
    /// Only Center exists here; the library's enum also has Left, Right, Top and Bottom.
    /// </summary>
    public enum MoveAnimationOptions { Center }
}

namespace Rg.Plugins.Popup.Animations
{
    public abstract class BaseAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;
    }

    public class FadeAnimation : BaseAnimation
    {
        public bool HasBackgroundAnimation { get; set; } = true;
    }

    public class ScaleAnimation : FadeAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    /// <summary>
    /// Empty here, unlike Rg.Plugins.Popup, where it adds INavigation extensions such as
    /// PushPopupAsync and PopPopupAsync.
    /// </summary>
    public static class NavigationExtension
    {
    }
}
