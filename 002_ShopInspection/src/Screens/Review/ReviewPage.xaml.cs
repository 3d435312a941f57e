/*
 * Shows a review screen for the inspection held in Constants.CurrentInspection. Each time the page
 * appears it refreshes the view model and rebuilds two areas from scratch: tire diagrams for the
 * truck and each trailer, and one work-card checkbox per unit bound to the view model. To draw the
 * diagrams, tires are grouped by axle and laid out as two-tire, four-tire or spare rows. The
 * button handlers print work cards, write them to an HTML file on the device, or submit.
 * Submitting first warns with a list of unreviewed tires unless the inspection is read-only, all
 * tires are reviewed, or Constants.HALTEC_ON is set.
 */
using System;
using System.Collections.Generic;
using TordeRa;
using ShopInspection.CustomViews;
using ShopInspection.Globals;
using ShopInspection.Models.Units;
using ShopInspection.NativeServices;
using ShopInspection.Submission;
using ShopInspection.Models.Razor;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static TordeRa.Utils;

namespace ShopInspection.Review
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReviewPage : BaseContentPage
    {
        /// <summary>
        /// Created once in the constructor and shared by the page's XAML bindings, the work-card
        /// checkboxes and the text colour of every generated label.
        /// </summary>
        private ReviewViewModel viewModel;
        /// <summary>
        /// Width in units for each "Unit#" label. Each checkbox requests this width divided by its
        /// 1.5 scale (90 / 1.5 = 60), so the scaled box takes up about as much room as its label.
        /// </summary>
        readonly int CHECKBOX_LABEL_WIDTH = 90;
        /// <summary>
        /// Replaced on every CreateTireDataUI call; it holds one Frame per unit and is the only
        /// child put into TireDataLayout.
        /// </summary>
        StackLayout tireFrameContainer;

        public ReviewPage()
        {
            // The view model is assigned before InitializeComponent, so bindings declared in the
            // XAML resolve against it as soon as they are created.
            viewModel = new ReviewViewModel();
            BindingContext = viewModel;
            
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Refresh the view model before building any controls. The generated labels copy
            // viewModel.TextColor once at creation rather than binding to it, so they show
            // whatever value it holds at this point.
            viewModel.UpdateViewModel();

            // Both builders clear their containers first. Because OnAppearing runs every time the
            // page is shown again, this keeps controls from piling up.
            CreateTireDataUI();
            CreateWorkCardUI();
        }

        void CreateWorkCardUI()
        {
            // Without this clear, each return to the page would add another row for every unit.
            if(WorkCardStackLayout.Children.Count > 0)
            {
                WorkCardStackLayout.Children.Clear();
            }

            if(Constants.CurrentInspection.Truck != null)
            {
                var labelStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };

                var unitLabel = new Label { WidthRequest = CHECKBOX_LABEL_WIDTH, VerticalOptions = LayoutOptions.Center, Text = "Unit# " + Constants.CurrentInspection.Truck.UnitNumber };

                // The checkbox is scaled by 1.5, so its requested width is shrunk by the same
                // factor to keep the row width near 2 × 90.
                var checkBox = new CheckBox { 
                    Scale = 1.5, 
                    WidthRequest = CHECKBOX_LABEL_WIDTH / 1.5, 
                    VerticalOptions = LayoutOptions.Center, 
                };
                
                // The checkbox is bound by property name to the view model's truck flag. Its
                // BindingContext is set explicitly because this control is not attached to the
                // page's visual tree yet.
                checkBox.SetBinding(CheckBox.IsCheckedProperty, "WorkCardTruckChecked");
                checkBox.BindingContext = viewModel;

                labelStackLayout.Children.Add(unitLabel);
                labelStackLayout.Children.Add(checkBox);

                WorkCardStackLayout.Children.Add(labelStackLayout);
            }

            if(Constants.CurrentInspection.Trailers != null)
            {
                for(var i = 0; i < Constants.CurrentInspection.Trailers.Count; i++)
                {
                    var labelStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };

                    var unitLabel = new Label { WidthRequest = CHECKBOX_LABEL_WIDTH, VerticalOptions = LayoutOptions.Center, Text = "Unit# " + Constants.CurrentInspection.Trailers[i].TrailerNumber };

                    var checkBox = new CheckBox { 
                        Scale = 1.5, 
                        WidthRequest = CHECKBOX_LABEL_WIDTH / 1.5, 
                        VerticalOptions = LayoutOptions.Center, 
                        BindingContext = viewModel
                    };

                    // Only the first three trailers (indexes 0, 1 and 2) get a binding. A fourth
                    // or later trailer still gets a label and checkbox, but the box is tied to no
                    // view-model property.
                    if(i == 0)
                    {
                        checkBox.SetBinding(CheckBox.IsCheckedProperty, "WorkCardTrailer1Checked");
                    }
                    else if(i == 1)
                    {
                        checkBox.SetBinding(CheckBox.IsCheckedProperty, "WorkCardTrailer2Checked");
                    }
                    else if(i == 2)
                    {
                        checkBox.SetBinding(CheckBox.IsCheckedProperty, "WorkCardTrailer3Checked");
                    }

                    labelStackLayout.Children.Add(unitLabel);
                    labelStackLayout.Children.Add(checkBox);

                    WorkCardStackLayout.Children.Add(labelStackLayout);
                }
            }
        }

        void Print_Pressed(object sender, EventArgs e)
        {
            // The interface is registered each time before it is resolved. The native service then
            // handles the printing itself.
            DependencyService.Register<INativePages>();
            DependencyService.Get<INativePages>().PrintWorkCards();
        }

        async void Email_Pressed(object sender, EventArgs e)
        {
            // Only a Denied status triggers a permission request. Any other status that isn't
            // Granted, including one that stays Denied after the request, goes straight to the
            // failure alert.
            var status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            if (status == PermissionStatus.Denied)
            {
                // Additionally could prompt the user to turn on in settings on iOS.
                status = await Permissions.RequestAsync<Permissions.StorageWrite>();
            }

            if (status == PermissionStatus.Granted)
            {
                // A fresh WorkCardsModel is handed to the template, which renders it to an HTML
                // string.
                var model = new WorkCardsModel();
                var template = new WorkCardTemplate() { Model = model };
                string generatedString = template.GenerateString();

                // ASCII encoding replaces any character outside 0–127 with '?', so non-ASCII text
                // in the rendered cards does not survive into the file.
                byte[] data = System.Text.Encoding.ASCII.GetBytes(generatedString);

                DependencyService.Register<INativePages>();
                string directoryPath = DependencyService.Get<INativePages>().GetDirectoryPath();

                string fileName = "workCards.html";

                // The fixed file name means each press overwrites the previous workCards.html in
                // the directory returned by the native service.
                System.IO.File.WriteAllBytes(System.IO.Path.Combine(directoryPath, fileName), data);
            } else
            {
                await DisplayAlert("Failed", "Did not have permission to write a file to the device.", Constants.DISPLAY_ALERT_OK_BUTTON_TEXT);
            }
        }

        void TruckCheck_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Flips the stored flag instead of reading e.Value, so the result matches the box only
            // if the flag and the box start out in step.
            viewModel.WorkCardTruckChecked = !viewModel.WorkCardTruckChecked;
        }

        void CreateTireDataUI()
        {
            TireDataLayout.Children.Clear();

            tireFrameContainer = new StackLayout { Orientation = StackOrientation.Vertical };

            // The truck gets a frame only when present. Trailers are enumerated without a null
            // check, so this method expects Trailers to be non-null.
            if (Constants.CurrentInspection.Truck != null)
            {
                var frame = new Frame { Margin = new Thickness(64, 16, 64, 0) };

                // If the tire collection is null, CreateAssetFrame returns null and the frame is
                // added with no content.
                var tireDataStack = CreateAssetFrame(Constants.CurrentInspection.Truck.Tires, "Tire Date for Unit# " + Constants.CurrentInspection.Truck.UnitNumber);

                frame.Content = tireDataStack;
                tireFrameContainer.Children.Add(frame);
            }

            foreach(var trailer in Constants.CurrentInspection.Trailers)
            {
                var frame = new Frame { Margin = new Thickness(64, 16, 64, 0) };

                var tireDataStack = CreateAssetFrame(trailer.Tires, "Tire Data for Trailer# " + trailer.TrailerNumber);

                frame.Content = tireDataStack;
                tireFrameContainer.Children.Add(frame);
            }

            TireDataLayout.Children.Add(tireFrameContainer);
        }

        /// <summary>
        /// Counts the tires on each axle, then walks the tire list with a running index and takes
        /// as many tires per row as that axle's count. The tires must therefore already be stored
        /// grouped by axle, in the same order the axles first appear. For example, axles
        /// [1,1,2,2,2,2] give counts [2,4]: tires 0–1 form a two-tire row and tires 2–5 a four-tire
        /// row.
        /// </summary>
        StackLayout CreateAssetFrame(System.Collections.ObjectModel.ObservableCollection<Tire> tires, string title)
        {
            if (tires != null)
            {
                var axleCounts = GetAxleCount(tires);
                var frameStack = new StackLayout { Spacing = 0 };

                frameStack.Children.Add(new Label { Margin = new Thickness(0,0,0,16), Text = title, FontSize = Constants.FONT_SIZE_LARGE, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center });

                int index = 0;
                for (int i = 0; i < axleCounts.Count; i++)
                {
                    var centerGrid = new Grid();
                    var axleCount = axleCounts[i];

                    // A count other than 2, 4 or 1 adds an empty Grid and leaves index where it
                    // was, so the next axle starts reading from the same tire. A count smaller
                    // than expected for the list length throws when indexing past the end.
                    if (axleCount == 2)
                    {
                        centerGrid = CreateTwoTireLine(tires[index], tires[1 + index]);
                        index = index + 2;
                    }
                    else if (axleCount == 4)
                    {
                        centerGrid = CreateFourTireLine(tires[index], tires[1 + index], tires[2 + index], tires[3 + index]);
                        index = index + 4;
                    }
                    else if(axleCount == 1)
                    {
                        centerGrid = CreateSpareLayout(tires[index]);
                        index = index + 1;
                    }

                    frameStack.Children.Add(centerGrid);
                }

                return frameStack;
            }

            return null;
        }

        /// <summary>
        /// Builds one row: two star columns, a fixed 120-unit centre column and two more star
        /// columns. The rotated spare image sits in the centre column (column 2), and the
        /// tread-depth label sits just to its right in column 3.
        /// </summary>
        Grid CreateSpareLayout(Tire tire)
        {
            var centerGrid = new Grid { ColumnSpacing = 8, Padding = new Thickness(0) };

            Repeat(1, () =>
            {
                centerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            });

            Repeat(2, () =>
            {
                centerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            });

            centerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });

            Repeat(2, () =>
            {
                centerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            });

            var spareTireImage = new Image { HeightRequest = 40, Source = "BoxTireRotated.png", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            Functions.UI.AddAndSetGridRowCol(0, 2, spareTireImage, centerGrid);

            var depth = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = viewModel.TextColor,
                Margin = new Thickness(8, 0, 0, 0)
            };
            // The label binds by property name to the Tire object itself, so edits to that tire
            // show here without rebuilding the page.
            depth.SetBinding(Label.TextProperty, "treadDepth");
            depth.BindingContext = tire;
            Functions.UI.AddAndSetGridRowCol(0, 3, depth, centerGrid);

            return centerGrid;
        }

        /// <summary>
        /// Two passes. The first collects the distinct Axle values in first-seen order. The second
        /// counts the tires matching each one, giving a count list aligned with that order. For
        /// example, axles [3,1,3] give distinct [3,1] and counts [2,1]. An empty collection yields
        /// an empty list, and CreateAssetFrame then shows only the title.
        /// </summary>
        List<int> GetAxleCount(System.Collections.ObjectModel.ObservableCollection<Tire> tires)
        {
            var axles = new List<int>();
            var axleCounts = new List<int>();

            foreach(var tire in tires)
            {
                if(!axles.Contains(tire.Axle))
                {
                    axles.Add(tire.Axle);
                }
            }

            foreach(var axle in axles)
            {
                var count = 0;
                foreach(var tire in tires)
                {
                    if(tire.Axle == axle)
                    {
                        count++;
                    }
                }
                axleCounts.Add(count);
            }

            return axleCounts;
        }

        /// <summary>
        /// Uses a 3-row by 5-column grid of equal cells. The tire images fill columns 0 and 4
        /// across all three rows. The psi labels overlay row 0 and the tread labels overlay row 2
        /// of those same columns, and the axle image spans columns 1–3 in the middle row.
        /// </summary>
        Grid CreateTwoTireLine(Tire leftTire, Tire rightTire)
        {
            var centerGrid = new Grid { ColumnSpacing = 0, Padding = new Thickness(0) };

            Repeat(3, () =>
            {
                centerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            });

            Repeat(5, () =>
            {
                centerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            });

            var tireLeftOut = new Image { Source = "BoxTire.png", HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.FillAndExpand };
            // The row span is set before the helper adds the image, so the image covers the full
            // height of the row of tires.
            Grid.SetRowSpan(tireLeftOut,3);
            Functions.UI.AddAndSetGridRowCol(0, 0, tireLeftOut, centerGrid);

            var psiLeftTop = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = viewModel.TextColor,
                Margin = new Thickness(8, 0, 8, 0)
            };
            psiLeftTop.SetBinding(Label.TextProperty, "psi");
            psiLeftTop.BindingContext = leftTire;
            Functions.UI.AddAndSetGridRowCol(0, 0, psiLeftTop, centerGrid);

            var treadLeftBottom = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = viewModel.TextColor,
                Margin = new Thickness(8, 0, 8, 0)
            };
            treadLeftBottom.SetBinding(Label.TextProperty, "treadDepth");
            treadLeftBottom.BindingContext = leftTire;
            Functions.UI.AddAndSetGridRowCol(2, 0, treadLeftBottom, centerGrid);

            // The horizontal stretch factor differs from the one in CreateFourTireLine, where the
            // same three-column span runs between the inner tires instead of the outer ones.
            var axle = new TireImage { Source = "Axle.png", HeightRequest = 15, ScaleX = 1.1191, Margin = new Thickness(0, 4, 0, 4), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            Grid.SetColumnSpan(axle, 3);
            Functions.UI.AddAndSetGridRowCol(1, 1, axle, centerGrid);

            var tireRightOut = new Image { Source = "BoxTire.png", HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRowSpan(tireRightOut, 3);
            Functions.UI.AddAndSetGridRowCol(0, 4, tireRightOut, centerGrid);

            var psiRightTop = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = viewModel.TextColor,
                Margin = new Thickness(8, 0, 8, 0)
            };
            psiRightTop.SetBinding(Label.TextProperty, "psi");
            psiRightTop.BindingContext = rightTire;
            Functions.UI.AddAndSetGridRowCol(0, 4, psiRightTop, centerGrid);

            var treadRightBottom = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = viewModel.TextColor,
                Margin = new Thickness(8, 0, 8, 0)
            };
            treadRightBottom.SetBinding(Label.TextProperty, "treadDepth");
            treadRightBottom.BindingContext = rightTire;
            Functions.UI.AddAndSetGridRowCol(2, 4, treadRightBottom, centerGrid);

            return centerGrid;
        }

        /// <summary>
        /// Uses the same 3×5 grid as the two-tire row, but columns 0 and 1 hold the outer and inner
        /// left tires and columns 3 and 4 the inner and outer right tires. Parameters are taken in
        /// left-to-right screen order, matching the index order CreateAssetFrame passes in. Each
        /// tire image is aligned toward its pair so the duals sit next to each other.
        /// </summary>
        Grid CreateFourTireLine(Tire leftTireOut, Tire leftTireIn, Tire rightTireIn, Tire rightTireOut)
        {
            var centerGrid = new Grid { ColumnSpacing = 0, Padding = new Thickness(0), Margin = new Thickness(0, 8, 0, 0) };

            Repeat(3, () =>
            {
                centerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            });

            Repeat(5, () =>
            {
                centerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            });

            var tireLo = new Image { Source = "BoxTire.png", HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRowSpan(tireLo, 3);
            Functions.UI.AddAndSetGridRowCol(0, 0, tireLo, centerGrid);

            var psiLoTop = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = viewModel.TextColor,
                Margin = new Thickness(8, 0, 8, 0)
            };
            psiLoTop.SetBinding(Label.TextProperty, "psi");
            psiLoTop.BindingContext = leftTireOut;
            Functions.UI.AddAndSetGridRowCol(0, 0, psiLoTop, centerGrid);

            var treadLoBottom = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = viewModel.TextColor,
                Margin = new Thickness(8, 0, 8, 0)
            };
            treadLoBottom.SetBinding(Label.TextProperty, "treadDepth");
            treadLoBottom.BindingContext = leftTireOut;
            Functions.UI.AddAndSetGridRowCol(2, 0, treadLoBottom, centerGrid);

            var tireLi = new Image { Source = "BoxTire.png", HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRowSpan(tireLi, 3);
            Functions.UI.AddAndSetGridRowCol(0, 1, tireLi, centerGrid);

            var psiLiTop = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = viewModel.TextColor,
                Margin = new Thickness(8, 0, 8, 0)
            };
            psiLiTop.SetBinding(Label.TextProperty, "psi");
            psiLiTop.BindingContext = leftTireIn;
            Functions.UI.AddAndSetGridRowCol(0, 1, psiLiTop, centerGrid);

            var treadLiBottom = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = viewModel.TextColor,
                Margin = new Thickness(8, 0, 8, 0)
            };
            treadLiBottom.SetBinding(Label.TextProperty, "treadDepth");
            treadLiBottom.BindingContext = leftTireIn;
            Functions.UI.AddAndSetGridRowCol(2, 1, treadLiBottom, centerGrid);

            var axle = new TireImage
            {
                Source = "Axle.png",
                Margin = new Thickness(0, 4, 0, 4),
                HeightRequest = 15,
                ScaleX = 0.7619,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The axle spans columns 1–3 in the middle row, so it is drawn across the inner tire
            // columns and the centre gap.
            Grid.SetColumnSpan(axle, 3);
            Functions.UI.AddAndSetGridRowCol(1, 1, axle, centerGrid);

            var tireRi = new Image { Source = "BoxTire.png", HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRowSpan(tireRi, 3);
            Functions.UI.AddAndSetGridRowCol(0, 3, tireRi, centerGrid);

            var psiRiTop = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = viewModel.TextColor,
                Margin = new Thickness(8, 0, 8, 0)
            };
            psiRiTop.SetBinding(Label.TextProperty, "psi");
            psiRiTop.BindingContext = rightTireIn;
            Functions.UI.AddAndSetGridRowCol(0, 3, psiRiTop, centerGrid);

            var treadRiBottom = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = viewModel.TextColor,
                Margin = new Thickness(8, 0, 8, 0)
            };
            treadRiBottom.SetBinding(Label.TextProperty, "treadDepth");
            treadRiBottom.BindingContext = rightTireIn;
            Functions.UI.AddAndSetGridRowCol(2, 3, treadRiBottom, centerGrid);

            var tireRo = new Image { Source = "BoxTire.png", HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRowSpan(tireRo, 3);
            Functions.UI.AddAndSetGridRowCol(0, 4, tireRo, centerGrid);

            var psiRoTop = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = viewModel.TextColor,
                Margin = new Thickness(8, 0, 8, 0)
            };
            psiRoTop.SetBinding(Label.TextProperty, "psi");
            psiRoTop.BindingContext = rightTireOut;
            Functions.UI.AddAndSetGridRowCol(0, 4, psiRoTop, centerGrid);

            var treadRoBottom = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = viewModel.TextColor,
                Margin = new Thickness(8, 0, 8, 0)
            };
            treadRoBottom.SetBinding(Label.TextProperty, "treadDepth");
            treadRoBottom.BindingContext = rightTireOut;
            Functions.UI.AddAndSetGridRowCol(2, 4, treadRoBottom, centerGrid);

            return centerGrid;
        }

        async void Submit_Clicked(object sender, EventArgs e)
        {
            // A read-only review only prints and never opens the submission page.
            if(viewModel.READ_ONLY)
            {
                Print_Pressed(null, null);
            }
            else if (Constants.AllTiresReviewed || Constants.HALTEC_ON)
            {
                PrintAndSubmit();
            }
            else
            {
                var missingTires = GenerateMissingTiresString();
                var response = await DisplayAlert("Tire Data Warning", "Not all tires have been reviewed. Please go back and enter data for these tires if possible. \n" + missingTires, "Override", "Cancel");
                // DisplayAlert returns true for the accept button ("Override"), which submits
                // anyway. "Cancel" leaves the user on this page.
                if (response == true)
                {
                    PrintAndSubmit();
                }
            }
        }

        /// <summary>
        /// Builds a single line of text. Each unit gets a heading followed by the codes of
        /// unreviewed tires separated by ", ". A spare tire counts only when its unit's SpareTire
        /// flag is set. Trailing separators are trimmed by cutting two characters.
        /// </summary>
        string GenerateMissingTiresString()
        {
            var missingTires = "";

            if (Constants.CurrentInspection.Truck != null)
            {
                missingTires = "Missing Truck Tires: ";
                foreach (var tire in Constants.CurrentInspection.Truck.Tires)
                {
                    if (tire.Code == Constants.SPARE_CODE && Constants.CurrentInspection.Truck.SpareTire)
                    {
                        if (!tire.Reviewed)
                        {
                            missingTires = missingTires + tire.Code + ", ";
                        }
                    }
                    else if (tire.Code != Constants.SPARE_CODE)
                    {
                        if (!tire.Reviewed)
                        {
                            missingTires = missingTires + tire.Code + ", ";
                        }
                    }
                }
                // Cuts the trailing ", " after the last code. When no truck tire is missing, it
                // cuts ": " from the heading, leaving "Missing Truck Tires".
                missingTires = missingTires.Substring(0, (missingTires.Length - 2));
            }

            if (Constants.CurrentInspection.Trailers != null && Constants.CurrentInspection.Trailers.Count > 0)
            {
                var missingTrailerTires = false;
                foreach (var trailer in Constants.CurrentInspection.Trailers)
                {
                    // For every trailer after the first, first drop the two characters that end
                    // the previous trailer's section. For example, "…Trailer 5 Tires: A1, "
                    // becomes "…Trailer 5 Tires: A1" before ". Missing Trailer 6 Tires: " is
                    // appended.
                    if (Constants.CurrentInspection.Trailers != null && Constants.CurrentInspection.Trailers.IndexOf(trailer) > 0)
                    {
                        missingTires = RemoveLastTwoChars(missingTires);
                    }

                    // A ". " separator is added only after text that came before, so a
                    // trailer-only inspection starts directly with its heading.
                    if (missingTires.Length > 0)
                    {
                        missingTires += ". ";
                    }

                    missingTires = missingTires + "Missing Trailer " + trailer.TrailerNumber + " Tires: ";
                    foreach (var tire in trailer.Tires)
                    {
                        if (tire.Code == Constants.SPARE_CODE && trailer.SpareTire)
                        {
                            if (!tire.Reviewed)
                            {
                                missingTrailerTires = true;
                                missingTires = missingTires + tire.Code + ", ";
                            }
                        }
                        else if (tire.Code != Constants.SPARE_CODE)
                        {
                            if (!tire.Reviewed)
                            {
                                missingTrailerTires = true;
                                missingTires = missingTires + tire.Code + ", ";
                            }
                        }
                    }
                }
                // The flag is set if any trailer had a missing tire, and only then is the last
                // section's trailing ", " cut. When no trailer tire is missing, the final heading
                // keeps its ": ".
                if (missingTrailerTires)
                {
                    missingTires = RemoveLastTwoChars(missingTires);
                }
            }

            return missingTires;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException if the string is shorter than two characters. The
        /// callers in this file only pass text that already ends in a heading or a code followed by
        /// ", ".
        /// </summary>
        string RemoveLastTwoChars(string missingTires)
        {
            missingTires = missingTires.Substring(0, (missingTires.Length - 2));
            return missingTires;
        }

        void PrintAndSubmit()
        {
            // The match on "Print" is case-sensitive, so whether printing happens depends on the
            // exact button text the view model sets.
            if (viewModel.SubmitButtonText.Contains("Print"))
            {
                Print_Pressed(null, null);
            }
            // PushAsync is not awaited, so this method returns before the navigation to the
            // submission page has finished.
            Navigation.PushAsync(new SubmissionPage());
        }
    }
}
