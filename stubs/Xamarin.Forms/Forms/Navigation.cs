// Stand-in for Xamarin.Forms (navigation): INavigation and the proxy behind Element.Navigation, routed to the enclosing NavigationPage (modal pages: the Application).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task<Page> PopAsync();
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
    }

    /// <summary>Element.Navigation: looks up the nearest NavigationPage (the element itself or a Parent) at call time.</summary>
    internal sealed class NavigationProxy : INavigation
    {
        readonly Element _owner;
        public NavigationProxy(Element owner) { _owner = owner; }

        NavigationPage FindNavigationPage()
        {
            for (var e = _owner; e != null; e = e.Parent)
                if (e is NavigationPage np) return np;
            return null;
        }

        NavigationPage RequireNavigationPage(string method) => FindNavigationPage()
            ?? throw new InvalidOperationException(method + " is not supported globally on Android, please use a NavigationPage.");

        public IReadOnlyList<Page> NavigationStack => FindNavigationPage()?.Stack ?? (IReadOnlyList<Page>)Array.Empty<Page>();

        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => RequireNavigationPage("PopAsync").PopAsync(animated);
        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) => RequireNavigationPage("PushAsync").PushAsync(page, animated);
    }
}
