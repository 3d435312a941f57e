/*
 * Lets a user enter a truck unit number and up to three trailer numbers, fetch the matching
 * inspection data, and see summary cards for the truck and each trailer. The constructor binds a
 * view model, and builds cards right away in read-only mode or when an inspection is already
 * loaded. OnAppearing copies unit and trailer numbers from Constants.CurrentInspection into the
 * view model. Pull_Clicked fetches JSON, or reads an embedded test resource in test mode, and
 * deserializes it into a truck or a trailer-only intake. It passes the intake to
 * CurrentInspection.TransferIntake, then HandlePostIntake rebuilds the cards and unlocks the
 * remaining tabs. Shared state travels through static Constants fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using TordeRa;
using ShopInspection.Globals;
using ShopInspection.Globals.Functions;
using ShopInspection.Models.InspectionModels;
using ShopInspection.Models.Intakes;
using ShopInspection.Models.Units;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static ShopInspection.Globals.Functions.API;

namespace ShopInspection.QualifyingInfo
{
    public partial class QualifyingInfoPage : BaseContentPage
    {
        /// <summary>
        /// Serves as the BindingContext and as the target of every value the code-behind writes; it
        /// is created once per page instance.
        /// </summary>
        QualifyingInfoViewModel viewModel;

        public QualifyingInfoPage()
        {
            // BindingContext is assigned before InitializeComponent, so the bindings declared in
            // XAML find the view model as soon as they are created.
            viewModel = new QualifyingInfoViewModel();
            BindingContext = viewModel;

            // CreateAllCards uses the named elements OperationFrame and MainLayout, which exist
            // only after this call, so card building has to follow it.
            InitializeComponent();

            viewModel.AutoOpenBudini = Constants.AUTO_OPEN_BUDINI;

            // When this condition holds, PulledUnitInfo is set and the cards are drawn at once, so
            // the page starts in the same state as after a successful pull.
            if(Constants.READ_ONLY_MODE || Constants.CurrentInspection != null)
            {
                Constants.PulledUnitInfo = true;
                CreateAllCards();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Refreshed on every appearance, so a change to Constants.HALTEC_ON made while the
            // page was hidden shows up on return.
            viewModel.HaltecOn = Constants.HALTEC_ON;

            InspectionModel inspection = Constants.CurrentInspection;
            if (inspection != null)
            {
                Truck truck = inspection.Truck;

                ObservableCollection<Trailer> trailers = inspection.Trailers;

                // Pull_Clicked reads TRAILER_ONLY to choose which intake type to deserialize, so
                // it must be copied from the inspection here first.
                Constants.TRAILER_ONLY = inspection.TrailerOnlyMode;

                // A missing truck or a blank unit number gives an empty string rather than null.
                viewModel.UnitNumber = truck != null && !string.IsNullOrEmpty(truck.UnitNumber) ? truck.UnitNumber : "";

                // Each trailer slot is filled only if the list is long enough; with two trailers,
                // Trailer3Number becomes "". If Trailers is null, the trailer numbers keep their
                // previous values.
                if(Constants.CurrentInspection.Trailers != null)
                {
                    viewModel.TrailerNumber = trailers.Count > 0 && !string.IsNullOrEmpty(trailers[0].TrailerNumber) ? trailers[0].TrailerNumber : "";
                    viewModel.Trailer2Number = trailers.Count > 1 && !string.IsNullOrEmpty(trailers[1].TrailerNumber) ? trailers[1].TrailerNumber : "";
                    viewModel.Trailer3Number = trailers.Count > 2 && !string.IsNullOrEmpty(trailers[2].TrailerNumber) ? trailers[2].TrailerNumber : "";
                }
            }
        }

        /// <summary>
        /// Confirms an overwrite when needed, requires a unit or first trailer number, fetches and
        /// deserializes the data, then transfers it into the current inspection.
        /// </summary>
        async void Pull_Clicked(System.Object sender, System.EventArgs e)
        {
            bool acceptance = true;
            // The confirmation dialog appears only for an inspection that already exists;
            // otherwise acceptance stays true and the pull goes ahead.
            if (Functions.Inspections.IsInspectionPreExisting())
            {
                acceptance = await DisplayAlert("Warning", "Doing this will overwrite all changes you have made to the inspection. Do you want to continue?", "Yes", "No");
            }
            if (acceptance)
            {
                // At least one of the unit number or the first trailer number is needed; the
                // second and third trailer numbers are optional and passed as they are.
                if (!string.IsNullOrEmpty(viewModel.UnitNumber) || !string.IsNullOrEmpty(viewModel.TrailerNumber))
                {
                    // The loading indicator is not awaited; it is hidden again at the end of the
                    // block on both the success and the failure path.
                    UI.ShowLoadingAsync("Loading...");
                    string getUrl = GET_INSPECTION_DATA(viewModel.UnitNumber, viewModel.TrailerNumber, viewModel.Trailer2Number, viewModel.Trailer3Number);

                    InspectionModelIntake intake = null;
                    TrailerInspectionModelIntake trailerIntake = null;

                    try
                    {
                        string jsonString = await GetRequestAsync(getUrl, this);

                        // In test mode the network response is still requested and then replaced
                        // by an embedded resource named by the assembly name, a dot and
                        // JSON_FILE_NAME. For an assembly named A and the file
                        // test_json_trailer_only.json, the resource is
                        // A.test_json_trailer_only.json.
                        if (Constants.TEST_MODE)
                        {
                            System.Reflection.Assembly assembly = typeof(MainTabbedPage).GetTypeInfo().Assembly;
                            using (System.IO.StreamReader reader = new System.IO.StreamReader(assembly.GetManifestResourceStream($"{assembly.GetName().Name}.{Constants.JSON_FILE_NAME}")))
                            {
                                jsonString = reader.ReadToEnd();
                            }
                        }

                        // A null or empty response leaves both intakes null, so nothing is
                        // transferred and no error is shown; only the loader is hidden.
                        if (!string.IsNullOrEmpty(jsonString))
                        {
                            // TRAILER_ONLY, copied from the inspection in OnAppearing, picks the
                            // trailer-only model; both branches use the same contract resolver.
                            if (Constants.TRAILER_ONLY)
                            {
                                trailerIntake = JsonConvert.DeserializeObject<TrailerInspectionModelIntake>(jsonString, new JsonSerializerSettings
                                {
                                    ContractResolver = new SubstituteNullWithEmptyStringContractResolver()
                                });
                            }
                            else
                            {
                                intake = JsonConvert.DeserializeObject<InspectionModelIntake>(jsonString, new JsonSerializerSettings
                                {
                                    ContractResolver = new SubstituteNullWithEmptyStringContractResolver()
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UI.HideLoadingAsync();
                        await DisplayAlert("Error", "Something went wrong with getting the unit data", Constants.DISPLAY_ALERT_OK_BUTTON_TEXT);
                        Console.WriteLine(ex);
                    }

                    // Only one deserialization branch runs, so at most one of the two intakes is
                    // non-null. Each path ends in HandlePostIntake.
                    if (intake != null)
                    {
                        Constants.CurrentInspection.TransferIntake(intake);
                        HandlePostIntake();
                    }
                    if (trailerIntake != null)
                    {
                        Constants.CurrentInspection.TransferIntake(trailerIntake);
                        HandlePostIntake();
                    }
                    UI.HideLoadingAsync();
                }
                else
                {
                    // Error texts are set per empty field and cleared again by the text-changed
                    // handlers below.
                    if (string.IsNullOrEmpty(viewModel.UnitNumber))
                    {
                        viewModel.UnitNumberErrorText = "Please enter a unit number";
                    }
                    if (string.IsNullOrEmpty(viewModel.TrailerNumber))
                    {
                        viewModel.TrailerNumberErrorText = "Please enter a unit number";
                    }
                }
            }
        }

        /// <summary>
        /// Runs after a successful transfer. It sets the RenderNewTireData flag, rebuilds the cards
        /// from the new data, marks the unit info as pulled and adds the remaining tabs to the main
        /// tabbed page, in that order.
        /// </summary>
        void HandlePostIntake()
        {
            Constants.RenderNewTireData = true;
            CreateAllCards();
            Constants.PulledUnitInfo = true;
            Constants.MainTabbedPage.AddRestOfTabs();

            // Budini opens automatically only when both AUTO_OPEN_BUDINI and HALTEC_ON are true.
            if (Constants.AUTO_OPEN_BUDINI && Constants.HALTEC_ON)
            {
                ShopInspection.Globals.Functions.Navigation.LaunchBudini();
            }
        }

        /// <summary>
        /// Syncs the view model with Constants.CurrentInspection, resets the display fields and
        /// removes earlier generated cards before drawing new ones, so it can be called again after
        /// each pull.
        /// </summary>
        void CreateAllCards()
        {
            // The operations frame is shown, with a scale-in animation, only when OperationsData
            // is present.
            if (Constants.CurrentInspection.OperationsData == null)
            {
                OperationFrame.IsVisible = false;
            }
            else
            {
                OperationFrame.IsVisible = true;
                OperationFrame.AnimateViewScaleIn();
            }
            viewModel.Inspection = Constants.CurrentInspection;
            // Maps only the first three trailers to the numbered properties; any further trailers
            // are skipped here. A reefer meter becomes visible only when LineOfBusiness is exactly
            // "Reefer", with case counting.
            for (int i = 0; i < viewModel.Inspection.Trailers.Count; i++)
            {
                if (i == 0)
                {
                    viewModel.TrailerNumber = viewModel.Inspection.Trailers[i].TrailerNumber;
                    viewModel.ReeferMeterVisible = viewModel.Inspection.Trailers[i].LineOfBusiness == "Reefer";
                }
                if (i == 1)
                {
                    viewModel.Trailer2Number = viewModel.Inspection.Trailers[i].TrailerNumber;
                    viewModel.ReeferMeter2Visible = viewModel.Inspection.Trailers[i].LineOfBusiness == "Reefer";
                }
                if (i == 2)
                {
                    viewModel.Trailer3Number = viewModel.Inspection.Trailers[i].TrailerNumber;
                    viewModel.ReeferMeter3Visible = viewModel.Inspection.Trailers[i].LineOfBusiness == "Reefer";
                }
            }
            // These fields are reset to the placeholder "update" on every rebuild.
            viewModel.DriversLicenseExpirationDate = "update";
            viewModel.MedicalCardExpirationDate = "update";
            viewModel.OrderNextStopLocation = "update";
            viewModel.LicenseBackgroundColor = Color.Transparent;
            if (Constants.CurrentInspection != null && Constants.CurrentInspection.Truck != null)
            {
                // The odometer value is shown as text through ToString.
                viewModel.OdometerEntry = Constants.CurrentInspection.Truck.OdometerSys.ToString();
            }
            if (Constants.CurrentInspection != null && Constants.CurrentInspection.Trailers != null)
            {
                if (Constants.CurrentInspection.Trailers.Count > 0)
                {
                    // Reefer hours are copied for up to three trailers; slots beyond the list
                    // length keep their earlier values.
                    viewModel.ReeferHourMeter = Constants.CurrentInspection.Trailers[0].ReeferHours;
                }
                if (Constants.CurrentInspection.Trailers.Count > 1)
                {
                    viewModel.ReeferHourMeter2 = Constants.CurrentInspection.Trailers[1].ReeferHours;
                }
                if (Constants.CurrentInspection.Trailers.Count > 2)
                {
                    viewModel.ReeferHourMeter3 = Constants.CurrentInspection.Trailers[2].ReeferHours;
                }
            }

            // The first two children of MainLayout are kept, and everything from index 2 onward is
            // treated as an earlier generated card. Removing from the end keeps the lower indices
            // valid: with 5 children it removes 4, 3 and 2, leaving 0 and 1.
            int childrenCount = MainLayout.Children.Count;
            if (childrenCount > 2)
            {
                for (int i = childrenCount - 1; i >= 2; i--)
                {
                    try
                    {
                        MainLayout.Children.RemoveAt(i);
                    }
                    catch (IndexOutOfRangeException)
                    {
                        DisplayAlert("Error", "Something went wrong with the card creation.[IndexOutOfRange] Error# 1403", Constants.DISPLAY_ALERT_OK_BUTTON_TEXT);
                    }
                }
            }

            // The truck card is drawn only when the truck has a non-empty VIN. It is added before
            // the trailer cards, so it appears above them.
            if (Constants.CurrentInspection.Truck != null && !string.IsNullOrEmpty(Constants.CurrentInspection.Truck.VIN))
            {
                CreateTruckCard();
            }
            if (Constants.CurrentInspection.Trailers != null && Constants.CurrentInspection.Trailers.Count > 0)
            {
                CreateTrailerCards();
            }
        }

        /// <summary>
        /// Builds one Frame per entry in viewModel.Trailers. Each frame holds a two-column grid:
        /// row 0 shows the trailer number and line of business, row 1 the headers, and rows 2
        /// onward show services on the left and campaigns on the right.
        /// </summary>
        void CreateTrailerCards()
        {
            foreach (Trailer trailer in viewModel.Trailers)
            {
                Frame trailerFrame = new Frame
                {
                    Margin = new Thickness(16)
                };

                Grid grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                Label trailerNumber = new Label { Text = trailer.TrailerNumber, TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.Start, FontSize = Constants.FONT_SIZE_LARGE };
                grid.Children.Add(trailerNumber);
                Grid.SetRow(trailerNumber, 0);
                Grid.SetColumn(trailerNumber, 0);

                Label trailerLob = new Label { Text = trailer.LineOfBusiness, TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.End, FontSize = Constants.FONT_SIZE_MEDIUM };
                grid.Children.Add(trailerLob);
                Grid.SetRow(trailerLob, 0);
                Grid.SetColumn(trailerLob, 1);

                Label header1 = new Label { Text = "Services", HorizontalOptions = LayoutOptions.Center };
                grid.Children.Add(header1);
                Grid.SetRow(header1, 1);
                Grid.SetColumn(header1, 0);

                Label header2 = new Label { Text = "Campaigns", TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.Center };
                grid.Children.Add(header2);
                Grid.SetRow(header2, 1);
                Grid.SetColumn(header2, 1);

                // One extra grid row is added per index up to the longer list. With 3 services and
                // 1 campaign, rows 2 to 4 are created, and only row 2 has a campaign.
                int rows = Math.Max(trailer.Services.Count, trailer.Campaigns.Count);
                for (int i = 0; i < rows; i++)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    if (i < trailer.Services.Count)
                    {
                        StackLayout serviceRow = new StackLayout { Orientation = StackOrientation.Horizontal };
                        grid.Children.Add(serviceRow);
                        Grid.SetRow(serviceRow, i + 2);
                        Grid.SetColumn(serviceRow, 0);

                        Label service1 = new Label { Text = trailer.Services[i].DueType, TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.Start };
                        Label service2 = new Label { Text = trailer.Services[i].ServiceDue, TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.End };
                        serviceRow.Children.Add(service1);
                        serviceRow.Children.Add(service2);
                    }

                    if (i < trailer.Campaigns.Count)
                    {
                        StackLayout campaignRow = new StackLayout { Orientation = StackOrientation.Horizontal };
                        grid.Children.Add(campaignRow);
                        Grid.SetRow(campaignRow, i + 2);
                        Grid.SetColumn(campaignRow, 1);

                        // A null campaign number is shown as an empty label.
                        Label campaign1 = new Label { Text = trailer.Campaigns[i].CampaignNum ?? "", TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.Start };
                        Label campaign2 = new Label { Text = trailer.Campaigns[i].CampaignDescription, TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.End };
                        campaignRow.Children.Add(campaign1);
                        campaignRow.Children.Add(campaign2);
                    }
                }

                trailerFrame.Content = grid;
                MainLayout.Children.Add(trailerFrame);
            }
        }

        /// <summary>
        /// Builds a single card for Constants.CurrentInspection.Truck, using the same two-column
        /// layout as the trailer cards. The left column holds two fixed service lines from
        /// truck.Service, and the right column lists the campaigns.
        /// </summary>
        void CreateTruckCard()
        {
            Truck truck = Constants.CurrentInspection.Truck;
            Frame truckFrame = new Frame
            {
                Margin = new Thickness(16)
            };

            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Label truckNumber = new Label { Text = truck.UnitNumber, TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.Start, FontSize = Constants.FONT_SIZE_LARGE };
            grid.Children.Add(truckNumber);
            Grid.SetRow(truckNumber, 0);
            Grid.SetColumn(truckNumber, 0);

            Label header1 = new Label { Text = "Service", TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.Center };
            grid.Children.Add(header1);
            Grid.SetRow(header1, 1);
            Grid.SetColumn(header1, 0);

            Label header2 = new Label { Text = "Campaigns", TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.Center };
            grid.Children.Add(header2);
            Grid.SetRow(header2, 1);
            Grid.SetColumn(header2, 1);

            // If Campaigns is null, this block is skipped and the card shows only the unit number
            // and the headers, with no service lines.
            if (truck != null && truck.Campaigns != null)
            {
                // At least two rows are kept for the two service lines. With 0 campaigns there are
                // 2 rows; with 5 campaigns there are 5 rows, and the service lines sit in the
                // first two.
                int rows = Math.Max(2, truck.Campaigns.Count);
                for (int i = 0; i < rows; i++)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    if (i == 0)
                    {
                        StackLayout service1Row = new StackLayout { Orientation = StackOrientation.Horizontal };
                        grid.Children.Add(service1Row);
                        Grid.SetRow(service1Row, i + 2);
                        Grid.SetColumn(service1Row, 0);

                        // The first service line pairs DueType with DueTimeType.
                        Label service1 = new Label { Text = truck.Service.DueType, TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.Start };
                        Label service2 = new Label { Text = truck.Service.DueTimeType, TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.End };
                        service1Row.Children.Add(service1);
                        service1Row.Children.Add(service2);
                    }
                    if (i == 1)
                    {
                        StackLayout service2Row = new StackLayout { Orientation = StackOrientation.Horizontal };
                        grid.Children.Add(service2Row);
                        Grid.SetRow(service2Row, i + 2);
                        Grid.SetColumn(service2Row, 0);

                        // The second service line pairs TillDue with Type.
                        Label service21 = new Label { Text = truck.Service.TillDue, TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.Start };
                        Label service22 = new Label { Text = truck.Service.Type, TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.End };
                        service2Row.Children.Add(service21);
                        service2Row.Children.Add(service22);
                    }
                    
                    if (i < truck.Campaigns.Count)
                    {
                        StackLayout campaignRow = new StackLayout { Orientation = StackOrientation.Horizontal };
                        grid.Children.Add(campaignRow);
                        Grid.SetRow(campaignRow, i + 2);
                        Grid.SetColumn(campaignRow, 1);

                        Label campaign1 = new Label { Text = truck.Campaigns[i].CampaignNum ?? "", TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.Start };
                        Label campaign2 = new Label { Text = truck.Campaigns[i].CampaignDescription, TextColor = viewModel.TextColor, HorizontalOptions = LayoutOptions.End };
                        campaignRow.Children.Add(campaign1);
                        campaignRow.Children.Add(campaign2);
                    }
                }
            }

            truckFrame.Content = grid;
            MainLayout.Children.Add(truckFrame);
        }

        /// <summary>
        /// Shows the second trailer field once the first trailer number is longer than 4
        /// characters: "12345" shows it and "1234" hides it. Clearing the field hides it, and any
        /// non-empty text clears both error messages.
        /// </summary>
        void XfxEntry_TextChangedTrailer(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            var entry = sender as Xfx.XfxEntry;
            if (entry != null && !string.IsNullOrEmpty(entry.Text))
            {
                viewModel.Trailer2Visible = entry.Text.Length > 4;
                viewModel.TrailerNumberErrorText = "";
                viewModel.UnitNumberErrorText = "";
            }
            else if (entry != null)
            {
                viewModel.Trailer2Visible = false;
            }
        }

        /// <summary>
        /// The third trailer field follows the same length rule for the second trailer number. Null
        /// text leaves visibility unchanged, while an empty string hides the field.
        /// </summary>
        void XfxEntry_TextChangedTrailer2(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            var entry = sender as Xfx.XfxEntry;
            if (entry != null && entry.Text != null)
            {
                viewModel.Trailer3Visible = entry.Text.Length > 4;
            }
        }

        /// <summary>
        /// Clears both error messages once the unit number has text; empty text leaves them as they
        /// are.
        /// </summary>
        void UnitNumber_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            var entry = sender as Xfx.XfxEntry;
            if (entry != null && !string.IsNullOrEmpty(entry.Text))
            {
                viewModel.TrailerNumberErrorText = "";
                viewModel.UnitNumberErrorText = "";
            }
        }

        /// <summary>
        /// The Json buttons set the embedded resource name and fill in the matching numbers. The
        /// file name affects a pull only when TEST_MODE is true, because Pull_Clicked reads it only
        /// then.
        /// </summary>
        void Json_1_Clicked(System.Object sender, System.EventArgs e)
        {
            SetTestJsonFile("test_json_712712_R51782.json", "712712", "R51782", "");
        }

        void Json_2_Clicked(System.Object sender, System.EventArgs e)
        {
            // Leaves the unit number empty; a pull is still allowed because the first trailer
            // number is filled.
            SetTestJsonFile("test_json_trailer_only.json", "", "85928", "");
        }

        void Json_3_Clicked(System.Object sender, System.EventArgs e)
        {
            SetTestJsonFile("test_json_U6230_80550.json", "U6230", "80550", "");
        }

        void Json_4_Clicked(System.Object sender, System.EventArgs e)
        {
            SetTestJsonFile("test_json_102969_300388_R52165.json", "102969", "300388", "R52165");
        }

        /// <summary>
        /// Sets the resource name and the unit, first and second trailer numbers. Trailer3Number is
        /// not touched and keeps any earlier value, which Pull_Clicked still sends.
        /// </summary>
        void SetTestJsonFile(string filename, string unitNumber, string trailerNumber, string trailerNumber2)
        {
            Constants.JSON_FILE_NAME = filename;
            viewModel.UnitNumber = unitNumber;
            viewModel.TrailerNumber = trailerNumber;
            viewModel.Trailer2Number = trailerNumber2;
        }
    }
}
