/*
 * Builds the inspection tab set from the shared state in Globals.Constants.CurrentInspection. The
 * qualifying-info tab is always first. The damage, inspections, tire and review tabs are added by
 * AddRestOfTabs, either at construction for an existing inspection or on a later call for a new
 * one. Repeated calls never add those tabs twice; they only add or remove the damage tab according
 * to trailer-only mode.
 */
using ShopInspection.DamageData;
using ShopInspection.Inspections;
using ShopInspection.QualifyingInfo;
using ShopInspection.Review;
using ShopInspection.Settings;
using ShopInspection.TireData;
using System;
using TordeRa;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ShopInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTabbedPage : TabbedPage
    {
        public MainTabbedPage(bool newInspection)
        {
            InitializeComponent();

            var qualInfo = new QualifyingInfoPage();
            this.Children.Add(qualInfo);
            if(!newInspection)
                AddRestOfTabs();

            this.Title = Globals.Constants.USERNAME + " Inspection";
        }

        public void AddRestOfTabs()
        {
            // Becomes true if any later tab is already present; the loop breaks on the first match
            // so later children cannot reset it.
            var contains = false;

            foreach (var i in this.Children)
            {
                contains = i is DamageHomePage || i is InspectionsPage || i is TireDataPage || i is ReviewPage;

                if (contains)
                    break;
            }

            if (!contains)
            {
                // A truck with an empty VIN is dropped, so it alone cannot unlock the other tabs.
                if (Globals.Constants.CurrentInspection.Truck != null && string.IsNullOrEmpty(Globals.Constants.CurrentInspection.Truck.VIN))
                    Globals.Constants.CurrentInspection.Truck = null;

                // Tabs are added only with a truck or at least one trailer; otherwise just
                // qualifying info remains.
                if (Globals.Constants.CurrentInspection.Truck != null || (Globals.Constants.CurrentInspection.Trailers != null && Globals.Constants.CurrentInspection.Trailers.Count > 0))
                {
                    if (Globals.Constants.CurrentInspection.NotTrailerOnlyMode)
                        this.Children.Add(new DamageHomePage());
                    this.Children.Add(new InspectionsPage());
                    this.Children.Add(new TireDataPage());
                    this.Children.Add(new ReviewPage());
                }
            }
            else
            {
                // Tabs already exist: in trailer-only mode the first damage tab found is removed,
                // then the method returns.
                if (Globals.Constants.CurrentInspection.TrailerOnlyMode)
                {
                    for (int i = 0; i < Children.Count; i++)
                    {
                        if (this.Children[i] is DamageHomePage)
                        {
                            this.Children.RemoveAt(i);
                            return;
                        }
                    }
                }
                else
                {
                    var damageContains = false;

                    foreach (var i in this.Children)
                    {
                        damageContains = i is DamageHomePage;

                        if (damageContains)
                            break;
                    }

                    // The damage tab goes back in at index 1, right after qualifying info,
                    // matching the order of the first build.
                    if (!damageContains)
                        this.Children.Insert(1, new DamageHomePage());
                }
            }
        }

        private void Settings_Clicked(object sender, EventArgs e)
        {
            TordeRa.Navigation.ChangePage(this, new SettingsPage());
        }
    }
}
