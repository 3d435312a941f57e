/*
 * Builds the qualifying page in code: unit, trailer and meter entries, buttons, and driver and
 * dispatch details, all bound to the binding context.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xfx;

using ShopInspection.Globals;
using System.Diagnostics;

namespace ShopInspection.QualifyingInfo
{
    public partial class QualifyingInfoPage : BaseContentPage
    {
        /// <summary>
        /// The frame is created with Scale 0, so it stays invisible until its scale is changed.
        /// </summary>
        Frame OperationFrame;
        StackLayout MainLayout;
        Label OperationsDataTitleLabel;
        Label DriverInfoLabel;

        private void InitializeComponent()
        {
            var negateBool = new NegateBoolConverter();
            Resources = new ResourceDictionary();
            Resources.Add("negateBool", negateBool);
            Title = "Qualifying";

            Label CreateLabel(NamedSize size, string text = null)
            {
                var label = new Label { FontSize = Device.GetNamedSize(size, typeof(Label)) };
                if (text != null)
                    label.Text = text;
                label.SetBinding(Label.TextColorProperty, "TextColor");
                return label;
            }

            XfxEntry CreateEntry(string placeholder, string textPath)
            {
                var entry = new XfxEntry { Placeholder = placeholder };
                entry.SetBinding(Entry.TextColorProperty, "TextColor");
                entry.SetBinding(VisualElement.IsEnabledProperty, new Binding("READ_ONLY", converter: negateBool));
                entry.SetBinding(Entry.TextProperty, textPath);
                return entry;
            }

            XfxEntry CreateOperationsEntry(string textPath)
            {
                var entry = new XfxEntry
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                    Margin = new Thickness(0)
                };
                entry.SetBinding(Entry.TextColorProperty, "TextColor");
                entry.SetBinding(Entry.TextProperty, textPath);
                entry.SetBinding(VisualElement.IsEnabledProperty, new Binding("READ_ONLY", converter: negateBool));
                return entry;
            }

            Button CreateButton(string text, EventHandler clicked, bool testModeOnly)
            {
                var button = new Button { Text = text, TextColor = Color.White };
                if (testModeOnly)
                    button.SetBinding(VisualElement.IsVisibleProperty, "TestMode");
                button.Clicked += clicked;
                button.SetBinding(VisualElement.IsEnabledProperty, new Binding("READ_ONLY", converter: negateBool));
                return button;
            }

            // Unit and trailer numbers
            var unitGrid = new Grid();
            for (int row = 0; row < 6; row++)
                unitGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            unitGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            unitGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var headerLabel = CreateLabel(NamedSize.Large, "Enter Unit and Trailer Numbers");
            headerLabel.Margin = new Thickness(0, 0, 0, 16);
            unitGrid.Children.Add(headerLabel);

            var unitNumberEntry = CreateEntry("Unit Number #", "UnitNumber");
            unitNumberEntry.SetBinding(XfxEntry.ErrorTextProperty, "UnitNumberErrorText");
            unitNumberEntry.TextChanged += UnitNumber_TextChanged;
            unitGrid.Children.Add(unitNumberEntry, 0, 1);

            var trailerNumberEntry = CreateEntry("Trailer Number #", "TrailerNumber");
            trailerNumberEntry.SetBinding(XfxEntry.ErrorTextProperty, "TrailerNumberErrorText");
            trailerNumberEntry.TextChanged += XfxEntry_TextChangedTrailer;
            unitGrid.Children.Add(trailerNumberEntry, 0, 2);

            var trailer2NumberEntry = CreateEntry("Trailer Number 2 #", "Trailer2Number");
            trailer2NumberEntry.SetBinding(VisualElement.IsVisibleProperty, "Trailer2Visible");
            trailer2NumberEntry.TextChanged += XfxEntry_TextChangedTrailer2;
            unitGrid.Children.Add(trailer2NumberEntry, 0, 3);

            var trailer3NumberEntry = CreateEntry("Trailer Number 3 #", "Trailer3Number");
            trailer3NumberEntry.SetBinding(VisualElement.IsVisibleProperty, "Trailer3Visible");
            unitGrid.Children.Add(trailer3NumberEntry, 0, 4);

            var odometerEntry = CreateEntry("Odometer", "OdometerEntry");
            odometerEntry.Keyboard = Keyboard.Numeric;
            unitGrid.Children.Add(odometerEntry, 1, 1);

            var reeferMeterEntry = CreateEntry("Reefer Hour Meter", "ReeferHourMeter");
            reeferMeterEntry.Keyboard = Keyboard.Numeric;
            reeferMeterEntry.SetBinding(VisualElement.IsVisibleProperty, "ReeferMeterVisible");
            unitGrid.Children.Add(reeferMeterEntry, 1, 2);

            var reeferMeter2Entry = CreateEntry("Trailer 2 Reefer Hour Meter", "ReeferHourMeter2");
            reeferMeter2Entry.Keyboard = Keyboard.Numeric;
            reeferMeter2Entry.SetBinding(VisualElement.IsVisibleProperty, "ReeferMeter2Visible");
            unitGrid.Children.Add(reeferMeter2Entry, 1, 3);

            var reeferMeter3Entry = CreateEntry("Trailer 3 Reefer Hour Meter", "ReeferHourMeter3");
            reeferMeter3Entry.Keyboard = Keyboard.Numeric;
            reeferMeter3Entry.SetBinding(VisualElement.IsVisibleProperty, "ReeferMeter3Visible");
            unitGrid.Children.Add(reeferMeter3Entry, 1, 4);

            var inspectionDateLabel = CreateLabel(NamedSize.Large);
            inspectionDateLabel.SetBinding(Label.TextProperty, "InspectionDateTime");
            inspectionDateLabel.HorizontalOptions = LayoutOptions.End;
            unitGrid.Children.Add(inspectionDateLabel, 1, 0);

            var budiniLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(3, 0, 0, 0)
            };
            var budiniLabel = new Label
            {
                Text = "Auto Open Budini",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            budiniLabel.SetBinding(VisualElement.IsVisibleProperty, "HaltecOn");
            budiniLayout.Children.Add(budiniLabel);
            var budiniSwitch = new Xamarin.Forms.Switch { HorizontalOptions = LayoutOptions.Center };
            budiniSwitch.SetBinding(VisualElement.IsVisibleProperty, "HaltecOn");
            budiniSwitch.SetBinding(Xamarin.Forms.Switch.IsToggledProperty, "AutoOpenBudini");
            budiniLayout.Children.Add(budiniSwitch);
            unitGrid.Children.Add(budiniLayout, 0, 5);

            var buttonLayout = new StackLayout();
            buttonLayout.Children.Add(CreateButton("Pull Data", Pull_Clicked, false));
            buttonLayout.Children.Add(CreateButton("Set Json #1", Json_1_Clicked, true));
            buttonLayout.Children.Add(CreateButton("Set Json #2 [Trailer Only]", Json_2_Clicked, true));
            buttonLayout.Children.Add(CreateButton("Set Json #3", Json_3_Clicked, true));
            buttonLayout.Children.Add(CreateButton("Set Json #4", Json_4_Clicked, true));
            unitGrid.Children.Add(buttonLayout, 1, 5);

            var unitFrame = new Frame
            {
                Margin = new Thickness(16),
                Content = unitGrid
            };

            // Operations data
            var operationsGrid = new Grid();
            for (int row = 0; row < 10; row++)
                operationsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            operationsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            operationsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

            OperationsDataTitleLabel = CreateLabel(NamedSize.Large, "Operations Data");
            OperationsDataTitleLabel.Margin = new Thickness(0, 0, 0, 8);
            operationsGrid.Children.Add(OperationsDataTitleLabel, 0, 0);

            DriverInfoLabel = CreateLabel(NamedSize.Medium, "Driver Info");
            DriverInfoLabel.HorizontalOptions = LayoutOptions.Center;
            operationsGrid.Children.Add(DriverInfoLabel, 0, 1);

            operationsGrid.Children.Add(CreateLabel(NamedSize.Small, "Driver Code"), 0, 2);
            operationsGrid.Children.Add(CreateOperationsEntry("Inspection.OperationsData.DriverCode"), 0, 3);

            operationsGrid.Children.Add(CreateLabel(NamedSize.Small, "Driver Name"), 0, 4);
            operationsGrid.Children.Add(CreateOperationsEntry("Inspection.OperationsData.DriverName"), 0, 5);

            operationsGrid.Children.Add(CreateLabel(NamedSize.Small, "Drivers License Exp"), 0, 6);
            var licenseExpirationLabel = CreateLabel(NamedSize.Medium);
            licenseExpirationLabel.SetBinding(VisualElement.BackgroundColorProperty, "LicenseBackgroundColor");
            licenseExpirationLabel.HorizontalOptions = LayoutOptions.Start;
            licenseExpirationLabel.SetBinding(Label.TextProperty, "DriversLicenseExpirationDate");
            operationsGrid.Children.Add(licenseExpirationLabel, 0, 7);

            operationsGrid.Children.Add(CreateLabel(NamedSize.Small, "Medical Card Exp"), 0, 8);
            var medicalCardExpirationLabel = CreateLabel(NamedSize.Medium);
            medicalCardExpirationLabel.SetBinding(Label.TextProperty, "MedicalCardExpirationDate");
            operationsGrid.Children.Add(medicalCardExpirationLabel, 0, 9);

            var dispatchInfoLabel = CreateLabel(NamedSize.Medium, "Dispatch and Load Information");
            dispatchInfoLabel.HorizontalOptions = LayoutOptions.Center;
            operationsGrid.Children.Add(dispatchInfoLabel, 1, 1);

            operationsGrid.Children.Add(CreateLabel(NamedSize.Small, "Status"), 1, 2);
            var dispatchStatusLabel = CreateLabel(NamedSize.Medium);
            dispatchStatusLabel.SetBinding(Label.TextProperty, "Inspection.OperationsData.DispatchStatus");
            operationsGrid.Children.Add(dispatchStatusLabel, 1, 3);

            operationsGrid.Children.Add(CreateLabel(NamedSize.Small, "Next Stop"), 1, 4);
            var nextStopLabel = CreateLabel(NamedSize.Medium);
            nextStopLabel.SetBinding(Label.TextProperty, "OrderNextStopLocation");
            operationsGrid.Children.Add(nextStopLabel, 1, 5);

            OperationFrame = new Frame
            {
                Scale = 0,
                Margin = new Thickness(16),
                Content = operationsGrid
            };

            MainLayout = new StackLayout { Margin = new Thickness(32, 16, 32, 16) };
            MainLayout.Children.Add(unitFrame);
            MainLayout.Children.Add(OperationFrame);

            Content = new ScrollView { Content = MainLayout };
        }
    }
}
