/*
 * Builds and refreshes a tire inspection screen for the current inspection's truck and trailers.
 * Each unit's tires are put into a fixed slot order by tire code. Each unit then gets a card with
 * one grid per axle, showing tire images plus pressure and tread labels bound to each tire. A
 * flattened AllTires order is also kept and handed to the tire popup. OnAppearing drives the
 * cycle: when the global RenderNewTireData flag is set it strips generated cards back to the XAML
 * children, rebuilds through CreateCards when only those remain, then recolors every registered
 * image through UpdateTireImages, where side pairs are computed together and four-tire axles get
 * an extra pass that can only raise severity through SafeSetSource. Spares can be added or removed
 * per unit through a button whose text doubles as its state, and another button starts the Budini
 * flow or, in test configuration, converts an embedded JSON sample.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordeRa;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using ShopInspection.CustomViews;
using ShopInspection.Globals;
using ShopInspection.Models.Budini;
using ShopInspection.Models.Units;
using ShopInspection.QualifyingInfo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static TordeRa.Utils;
using static ShopInspection.Globals.Constants;
using static ShopInspection.Globals.Functions.TireData;
using static ShopInspection.Globals.Functions.UI;

namespace ShopInspection.TireData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TireDataPage : BaseContentPage
    {
        /// <summary>
        /// Serves as the page's BindingContext; the code here reads and sets its Trailers,
        /// HaltecOn, IndicatorRunning and READ_ONLY members.
        /// </summary>
        TireDataPageViewModel viewModel;
        /// <summary>
        /// Every tire image built for a two- or four-tire axle, in creation order. UpdateTireImages
        /// walks this list, so spare images, which are never added here, are not recolored. It is
        /// emptied only when OnAppearing discards the generated cards.
        /// </summary>
        List<TireImage> TireImages = new List<TireImage>();
        /// <summary>
        /// Flattened tire order assembled by CreateCards from all units, kept in step with spare
        /// add and remove, and handed to each TireDataPopupPage. The cards themselves are built
        /// from each unit's own Tires collection, not from this list.
        /// </summary>
        List<Tire> AllTires = new List<Tire>();
        /// <summary>
        /// The image most recently tapped; set just before the popup opens and passed to it.
        /// </summary>
        TireImage lastpressedImage;
        /// <summary>
        /// Initialized to true. When false, spares are left out of AllTires, spare images take no
        /// taps and the spare tread label is hidden.
        /// </summary>
        bool RecordingSpareData = true;
        /// <summary>
        /// Count of MainLayout children that come from the XAML and must survive a rebuild; every
        /// child past this index is a generated unit card. It is 5 while the two test entries stay
        /// in the layout and 3 once they are removed.
        /// </summary>
        int NumStartingElements = 3;
        public Label BudiniReturnLabel;

        public TireDataPage()
        {
            // The view model is assigned before InitializeComponent so bindings declared in the
            // XAML resolve against it as the controls are created.
            viewModel = new TireDataPageViewModel();
            BindingContext = viewModel;

            InitializeComponent();
            // Publishes this instance through the shared CurrentTireDataPage reference.
            CurrentTireDataPage = this;
            viewModel.HaltecOn = HALTEC_ON;

            // For testing purposes

            if (TEST_MODE)
            {
                // In test mode the two entries stay in the layout, prefilled with the configured
                // activity and package names that Budini_Pressed forwards, and they are counted as
                // fixed children.
                if (ActivityEntry != null && PackageEntry != null)
                {
                    ActivityEntry.Text = BUDINI_ACTIVITY_NAME;
                    PackageEntry.Text = BUDINI_PACKAGE_NAME;
                    NumStartingElements = 5;
                }
            }
            else
            {
                // Outside test mode the entries are taken out of the layout so only three XAML
                // children count as fixed; OnAppearing relies on that count to tell fixed children
                // from cards.
                MainLayout.Children.Remove(ActivityEntry);
                MainLayout.Children.Remove(PackageEntry);
                NumStartingElements = 3;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Re-read on each appearance so a change to HALTEC_ON takes effect here; while it is
            // true, Handle_Tapped ignores taps.
            viewModel.HaltecOn = HALTEC_ON;

            // When new inspection data has been flagged, cards are removed from the end down to
            // the fixed children, and TireImages is emptied so UpdateTireImages no longer touches
            // controls that have left the screen. Clearing the flag keeps later appearances from
            // discarding the cards again.
            if (RenderNewTireData)
            {
                while (MainLayout.Children.Count > NumStartingElements)
                {
                    MainLayout.Children.RemoveAt(MainLayout.Children.Count - 1);
                }
                TireImages.Clear();
                RenderNewTireData = false;
            }

            // Cards are built only when none are present, so returning to the page without new
            // data keeps the existing cards and their bindings. With no current inspection nothing
            // is built and the indicator is not started.
            if (MainLayout.Children.Count == NumStartingElements && CurrentInspection != null)
            {
                viewModel.IndicatorRunning = true;
                CreateCards();
            }

            // Runs on every appearance, rebuilt or not, so image sources reflect the latest tire
            // values.
            UpdateTireImages();
        }
        /// <summary>
        /// Recomputes each registered image's source from its tire. Images in a side pair are set
        /// together from GetSourceByRuleForPairs. Lone axle images use GetSourceByRule with the
        /// opposite steer image when there is one. Each four-tire axle then gets a second pass
        /// across all four tires whose results only escalate through SafeSetSource.
        /// </summary>
        public void UpdateTireImages()
        {
            foreach (TireImage image in TireImages)
            {
                // An image with a left neighbour is the right half of a pair (left inner or right
                // outer), so the neighbour goes first in the call and receives sources[0]. Each
                // pair is reached from both halves, so it is computed twice per pass with the same
                // arguments.
                if (image.ToTheLeftTire != null)
                {
                    string[] sources = TireImage.GetSourceByRuleForPairs(image.ToTheLeftTire, image.Tire, image.IsTruckTire);
                    FindTireImageByTire(image.ToTheLeftTire).Source = ImageSource.FromFile(sources[0]);
                    image.Source = ImageSource.FromFile(sources[1]);
                }
                else if (image.ToTheRightTire != null)
                {
                    // Left half of a pair (left outer or right inner): this image goes first and
                    // gets sources[0], and its right neighbour gets sources[1].
                    string[] sources = TireImage.GetSourceByRuleForPairs(image.Tire, image.ToTheRightTire, image.IsTruckTire);
                    image.Source = ImageSource.FromFile(sources[0]);
                    FindTireImageByTire(image.ToTheRightTire).Source = ImageSource.FromFile(sources[1]);
                }
                else if (image.ToTheLeftTire == null && image.ToTheRightTire == null)
                {
                    // Only two-tire axle images reach here. GetOtherSteerTire supplies the
                    // opposite image only for LF and RF, so every other lone tire is judged with a
                    // null partner.
                    image.Source = TireImage.GetSourceByRule(image.Tire, GetOtherSteerTire(image));
                }


                // Runs once per four-tire axle, on the image treated as right outer (its tire has
                // Seq 4). Because an axle's images sit in TireImages as left out, left in, right
                // in, right out, both of its pairs have just been reset by the branches above when
                // this runs. The across-axle results can then only raise them through
                // SafeSetSource.
                if (image.AllTiresOnAxle.Count == 4 && image.Tire.Seq == 4)
                {
                    // Order of images in the list is left out, left in, right in, right out
                    string[] sources = TireImage.GetSourceByRuleForPairsAcrossAxle(image.AllTiresOnAxle[0], image.AllTiresOnAxle[1], image.AllTiresOnAxle[2], image.AllTiresOnAxle[3], image.IsTruckTire);

                    // The other three images are looked up by tire; FindTireImageByTire returns
                    // null for a tire with no registered image.
                    TireImage leftOut = FindTireImageByTire(image.AllTiresOnAxle[0]);
                    TireImage leftIn = FindTireImageByTire(image.AllTiresOnAxle[1]);
                    TireImage rightIn = FindTireImageByTire(image.AllTiresOnAxle[2]);
                    TireImage rightOut = image;

                    SafeSetSource(leftOut, sources[0]);
                    SafeSetSource(leftIn, sources[1]);
                    SafeSetSource(rightIn, sources[2]);
                    SafeSetSource(rightOut, sources[3]);
                }
            }
        }
        /// <summary>
        /// Applies a status source without lowering what the image already shows. A bad source
        /// always replaces. A warning replaces anything but bad. A good source replaces only when
        /// neither bad nor warning is showing. Any other string is ignored. Example: an image
        /// showing bad stays bad when the across-axle rule says good.
        /// </summary>
        private void SafeSetSource(TireImage image, string source)
        {
            if (source == TIRE_IMAGESOURCE_BAD)
            {
                image.Source = ImageSource.FromFile(source);
            }
            else if (source == TIRE_IMAGESOURCE_WARNING)
            {
                // The current state is read by comparing the source's string form with the "File:
                // name" text of a file-based source. A source in any other form never matches, so
                // it is overwritten.
                if (image.Source.ToString() != $"File: {TIRE_IMAGESOURCE_BAD}")
                    image.Source = ImageSource.FromFile(source);
            }
            else if (source == TIRE_IMAGESOURCE_GOOD)
            {
                if (image.Source.ToString() != $"File: {TIRE_IMAGESOURCE_BAD}" && image.Source.ToString() != $"File: {TIRE_IMAGESOURCE_WARNING}")
                    image.Source = ImageSource.FromFile(source);
            }
        }
        /// <summary>
        /// With TEST_BUDINI_RECIEVE on, no launch happens and a bundled JSON sample is converted
        /// instead. Otherwise LaunchBudini is called, passing the names typed into the two entries
        /// only in test mode while those entries exist.
        /// </summary>
        void Budini_Pressed(object sender, EventArgs e)
        {
            if (TEST_BUDINI_RECIEVE)
            {
                TestBidiniRecieve();
            }
            else
            {
                if (TEST_MODE && ActivityEntry != null && PackageEntry != null)
                {
                    Functions.Navigation.LaunchBudini(ActivityEntry.Text, PackageEntry.Text);
                }
                else
                {
                    Functions.Navigation.LaunchBudini();
                }
            }
        }

        /// <summary>
        /// Reads the embedded budini_json1.json resource as text, deserializes it into a
        /// BudiniReceiveContainer using SubstituteNullWithEmptyStringContractResolver, and hands
        /// the result to ConvertBudiniTireDataToCurrentInspection.
        /// </summary>
        void TestBidiniRecieve()
        {
            string BudiniJSONString = "";
            // Embedded resources are named with the assembly name as prefix, so the name is built
            // from the assembly that holds MainTabbedPage. A missing resource yields a null
            // stream, which the StreamReader constructor rejects with an exception.
            var assembly = typeof(MainTabbedPage).GetTypeInfo().Assembly;
            using (var stream = new StreamReader(assembly.GetManifestResourceStream($"{assembly.GetName().Name}.budini_json1.json")))
            {
                BudiniJSONString = stream.ReadToEnd();
            }

            var settings = new JsonSerializerSettings { ContractResolver = new SubstituteNullWithEmptyStringContractResolver() };
            Functions.TireData.ConvertBudiniTireDataToCurrentInspection(JsonConvert.DeserializeObject<BudiniReceiveContainer>(BudiniJSONString, settings));
        }

        /// <summary>
        /// Returns the image of the opposite steer tire for an LF or RF image, matching by Code
        /// across all registered images. Since the loop does not stop early, the last match wins.
        /// Any other code returns null.
        /// </summary>
        TireImage GetOtherSteerTire(TireImage image)
        {
            // Left steer axle
            TireImage foundImage = null;
            if (image.Tire.Code == "RF")
            {
                foreach (TireImage img in TireImages)
                {
                    if (img.Tire.Code == "LF")
                        foundImage = img;
                }
            }
            // Right steer axle
            else if (image.Tire.Code == "LF")
            {
                foreach (TireImage img in TireImages)
                {
                    if (img.Tire.Code == "RF")
                        foundImage = img;
                }
            }

            return foundImage;
        }
        /// <summary>
        /// Linear search for the first registered image whose Tire equals t under ==; returns null
        /// when the tire has no image, as with a spare.
        /// </summary>
        TireImage FindTireImageByTire(Tire t)
        {
            TireImage foundImage = null;
            foreach (TireImage image in TireImages)
            {
                if (image.Tire == t)
                {
                    foundImage = image;
                    break;
                }
            }
            return foundImage;
        }
        /// <summary>
        /// Builds the AllTires order and one card per unit for CurrentInspection, which must not be
        /// null. The steps run in a fixed order: move lone single-tire entries to the end of each
        /// unit, slot unit tires by code, split LM2O trailers from the rest, and take spares out.
        /// Then sort each group, place the LM2O group in the middle, put spares back after their
        /// unit, and add cards under the fixed children. The indicator the caller starts is turned
        /// off at the end.
        /// </summary>
        public void CreateCards()
        {
            // Trailers come from the inspection; the Move calls below reorder viewModel.Trailers,
            // which is also the order in which trailer cards are added.
            viewModel.Trailers = CurrentInspection.Trailers;
            AllTires.Clear();
            // Runs before the Organize steps so each unit's lone single-tire entry sits last in
            // its collection.
            MoveSparesToBottom();

            List<Tire> chasis4Tires;
            List<Tire> spareTires;

            #region Organize Tires
            // --- Organize All Unit Tires ---
            if (CurrentInspection.Truck != null)
            {
                // The truck's collection is replaced by its slotted version. Every tire is stamped
                // with the unit number so InsertSpares, Spare_Clicked and RemoveTire can match
                // tires back to their unit.
                CurrentInspection.Truck.Tires = OrganizeTruckTires();
                foreach (var t in CurrentInspection.Truck.Tires)
                {
                    t.UnitNumber = CurrentInspection.Truck.UnitNumber;
                }
                AllTires.AddRange(CurrentInspection.Truck.Tires);
            }
            // Walking from the end moves every CHASIS4 trailer to the back without skipping one
            // and keeps the others in order. Example: [A (CHASIS4), B, C (CHASIS4)] becomes [B, C,
            // A].
            for (int i = viewModel.Trailers.Count - 1; i > -1; i--)
            {
                if (viewModel.Trailers[i].TireConfigCode == "CHASIS4")
                {
                    viewModel.Trailers.Move(i, viewModel.Trailers.Count - 1);
                }
            }
            chasis4Tires = new List<Tire>();
            foreach (Trailer t in viewModel.Trailers)
            {
                t.Tires = OrganizeTrailerTires(t);
                // A trailer joins the mid-axle group when any of its slotted tires has code LM2O,
                // tested apart from TireConfigCode; its tires then go to chasis4Tires instead of
                // AllTires.
                bool isChasis4 = false;
                foreach (var tt in t.Tires)
                {
                    if (!isChasis4)
                    {
                        isChasis4 = tt.Code == "LM2O";
                    }
                    // Trailer tires are stamped with the trailer number for the same unit matching
                    // as truck tires.
                    tt.UnitNumber = t.TrailerNumber;
                }

                if (isChasis4)
                    chasis4Tires.AddRange(t.Tires);
                else
                    AllTires.AddRange(t.Tires);
            }
            #endregion

            #region Organize Tires Mid Axle
            // --- Organize Tires on Mid Axle ---
            spareTires = new List<Tire>();

            // Remove Spare Tires from current AllTires List
            for (int i = AllTires.Count - 1; i > -1; i--)
            {
                // Axle 0 marks a spare. Spares are pulled out of both groups so the position-based
                // sorts below see only axle tires. Walking backwards keeps RemoveAt from shifting
                // items not yet visited.
                if (AllTires[i].Axle == 0)
                {
                    spareTires.Add(AllTires[i]);
                    AllTires.RemoveAt(i);
                }
            }
            // Once free of spares, the LM2O group is put into its own code order by
            // SortChasis4Tires before the remaining tires are sorted.
            for (int i = chasis4Tires.Count - 1; i > -1; i--)
            {
                if (chasis4Tires[i].Axle == 0)
                {
                    spareTires.Add(chasis4Tires[i]);
                    chasis4Tires.RemoveAt(i);
                }
            }

            // Organize Mid Axle tires
            if (chasis4Tires.Count > 0)
                chasis4Tires = SortChasis4Tires(chasis4Tires);

            #endregion

            #region Organize other tires

            // --- Organize other tires ---
            if (TRAILER_ONLY)
            {
                // TRAILER_ONLY picks a sort that does not reserve the first and last slots, which
                // SortTires keeps for the first two tires.
                AllTires = SortTrailerOnlyTires(AllTires);
            }
            else
            {
                // After sorting, the LM2O group is inserted at the midpoint of AllTires (index
                // Count / 2, e.g. 5 for 10 tires), or appended when AllTires is empty. With
                // RecordingSpareData on, spares then go back in after their unit.
                AllTires = SortTires(AllTires);
            }
            #endregion

            #region Organize chasis 4 tires

            // Add chasis 4 tires to AllTires in the middle
            if (AllTires.Count > 0)
                AllTires.InsertRange(AllTires.Count / 2, chasis4Tires);
            else
                AllTires.AddRange(chasis4Tires);

            // Add spare tires to AllTires
            if (RecordingSpareData)
                AllTires = InsertSpares(AllTires, spareTires);

            #endregion

            #region Define Cards
            // --- CREATE TOP TRUCK CARD, RENDER TIRES ---
            if (CurrentInspection.Truck != null)
            {
                // Cards are built from each unit's own slotted Tires collection rather than from
                // AllTires; a null frame means the unit had no tires collection, and it is
                // skipped.
                var frame = CreateAssetFrame(CurrentInspection.Truck.Tires, CurrentInspection.Truck.UnitNumber, true, CurrentInspection.Truck.ATISystem, CurrentInspection.Truck.SpareTire);
                if (frame != null)
                    MainLayout.Children.Add(frame);
            }

            // --- CREATE TRAILER CARDS, RENDER TIRES ---
            foreach (Trailer trailer in viewModel.Trailers)
            {
                var frame = CreateAssetFrame(trailer.Tires, trailer.TrailerNumber, false, trailer.ATISystem, trailer.SpareTire);
                if (frame != null)
                    MainLayout.Children.Add(frame);
            }

            // Clears the busy indicator that OnAppearing set before calling here.
            viewModel.IndicatorRunning = false;
            #endregion
        }

        /// <summary>
        /// Returns the truck's tires in fixed slot order: LF, RF, LFO, LFI, RFI, RFO, LRO, LRI,
        /// RRI, RRO, then SPARE. Each slot starts as a blank Tire, matching tires overwrite their
        /// slot, and the blanks are then removed. Example: [LRO, LF, RF, SPARE] comes back as [LF,
        /// RF, LRO, SPARE]. A tire with an unlisted code is dropped, and when two share a code only
        /// the later one is kept.
        /// </summary>
        ObservableCollection<Tire> OrganizeTruckTires()
        {
            var tires = new ObservableCollection<Tire>();
            for (int i = 0; i < 11; i++) // a slot for each tire code below
            {
                tires.Add(new Tire());
            }

            try
            {
                foreach (Tire t in CurrentInspection.Truck.Tires)
                {
                    switch (t.Code)
                    {
                        case "LF":
                            tires[0] = t;
                            break;
                        case "RF":
                            tires[1] = t;
                            break;
                        case "LFO":
                            tires[2] = t;
                            break;
                        case "LFI":
                            tires[3] = t;
                            break;
                        case "RFI":
                            tires[4] = t;
                            break;
                        case "RFO":
                            tires[5] = t;
                            break;
                        case "LRO":
                            tires[6] = t;
                            break;
                        case "LRI":
                            tires[7] = t;
                            break;
                        case "RRI":
                            tires[8] = t;
                            break;
                        case "RRO":
                            tires[9] = t;
                            break;
                        case "SPARE":
                            tires[10] = t;
                            break;
                    }

                }

                // Walking backwards, every slot whose tire is not in the truck's collection,
                // meaning each unfilled blank, is removed, so the result holds only real tires.
                for (int i = tires.Count - 1; i >= 0; i--)
                {
                    if (!CurrentInspection.Truck.Tires.Contains(tires[i]))
                    {
                        tires.RemoveAt(i);
                    }
                }
            }
            catch (IndexOutOfRangeException)
            {
                // On failure an alert is shown and whatever was built so far is returned, which
                // may still contain blank slots.
                DisplayAlert("Error", "Index out of bounds exception. Truck tires failed to organize correctly", DISPLAY_ALERT_OK_BUTTON_TEXT);

            }
            catch (Exception)
            {
                DisplayAlert("Error", "Truck tires failed to organize correctly. Error Code #541237", DISPLAY_ALERT_OK_BUTTON_TEXT);
            }
            return tires;
        }

        /// <summary>
        /// Returns the trailer's tires in a slot order chosen by layout, sized to the trailer's
        /// tire count. Unlike the truck version, unfilled slots keep their blank Tire.
        /// </summary>
        ObservableCollection<Tire> OrganizeTrailerTires(Trailer trailer)
        {
            // numAxles counts axle groups minus the spare's group. numInnerTires allows four tires
            // for each axle between the front and rear ones. Example: three axles plus a spare
            // give 4 groups, so numAxles is 3 and numInnerTires is 4. LRO through RRO then land in
            // slots 8 to 11 and SPARE in slot 12, which is 13 slots for 13 tires.
            int numAxles = GetAxleCount(trailer.Tires).Count;
            var spare = GetSpareTire(trailer.Tires);
            if (spare != null)
            {
                numAxles--;
            }
            int numInnerTires = (numAxles - 2) * 4;
            ObservableCollection<Tire> tires = new ObservableCollection<Tire>();
            bool isLM2O = false;
            // One blank per tire fixes the list length at the trailer's tire count; the same pass
            // notes whether any tire has code LM2O.
            foreach (var t in trailer.Tires)
            {
                if (!isLM2O)
                {
                    isLM2O = t.Code == "LM2O";
                }
                tires.Add(new Tire());
            }
            try
            {
                // CHASIS4 trailers, and any trailer with an LM2O tire, use fixed slots: LFO and
                // RFO in 0 and 1, LM1 tires in 2 to 5, LM2 tires in 6 to 9, the rear codes in 10
                // to 13 and the spare in 14.
                if (trailer.TireConfigCode == "CHASIS4" | isLM2O)
                {
                    for (int i = 0; i < trailer.Tires.Count; i++)
                    {
                        if (trailer.Tires[i].Code == "LFO")
                        {
                            tires[0] = trailer.Tires[i];
                        }
                        else if (trailer.Tires[i].Code == "RFO")
                        {
                            tires[1] = trailer.Tires[i];
                        }
                        else if (trailer.Tires[i].Code == "LM1O")
                        {
                            tires[2] = trailer.Tires[i];
                        }
                        else if (trailer.Tires[i].Code == "LM1I")
                        {
                            tires[3] = trailer.Tires[i];
                        }
                        else if (trailer.Tires[i].Code == "RM1I")
                        {
                            tires[4] = trailer.Tires[i];
                        }
                        else if (trailer.Tires[i].Code == "RM1O")
                        {
                            tires[5] = trailer.Tires[i];
                        }
                        else if (trailer.Tires[i].Code == "LM2O")
                        {
                            tires[6] = trailer.Tires[i];
                        }
                        else if (trailer.Tires[i].Code == "LM2I")
                        {
                            tires[7] = trailer.Tires[i];
                        }
                        else if (trailer.Tires[i].Code == "RM2I")
                        {
                            tires[8] = trailer.Tires[i];
                        }
                        else if (trailer.Tires[i].Code == "RM2O")
                        {
                            tires[9] = trailer.Tires[i];
                        }
                        else if (trailer.Tires[i].Code == "LRO")
                        {
                            tires[10] = trailer.Tires[i];
                        }
                        else if (trailer.Tires[i].Code == "LRI")
                        {
                            tires[11] = trailer.Tires[i];
                        }
                        else if (trailer.Tires[i].Code == "RRI")
                        {
                            tires[12] = trailer.Tires[i];
                        }
                        else if (trailer.Tires[i].Code == "RRO")
                        {
                            tires[13] = trailer.Tires[i];
                        }
                        else if (trailer.Tires[i].Code == SPARE_CODE)
                        {
                            tires[14] = trailer.Tires[i];
                        }
                    }
                }
                else
                {
                    // Other trailers use four slots per axle: the front set in 0 to 3 and mid
                    // axles from 4 in steps of four. The rear set and spare are shifted by
                    // numInnerTires so they follow the last mid axle present.
                    foreach (Tire t in trailer.Tires)
                    {
                        switch (t.Code)
                        {
                            case "LFO":
                                tires[0] = t;
                                break;
                            case "LFI":
                                tires[1] = t;
                                break;
                            case "RFI":
                                tires[2] = t;
                                break;
                            case "RFO":
                                tires[3] = t;
                                break;
                            case "LM1O":
                                tires[4] = t;
                                break;
                            case "LM1I":
                                tires[5] = t;
                                break;
                            case "RM1I":
                                tires[6] = t;
                                break;
                            case "RM1O":
                                tires[7] = t;
                                break;
                            case "LM2O":
                                tires[8] = t;
                                break;
                            case "LM2I":
                                tires[9] = t;
                                break;
                            case "RM2I":
                                tires[10] = t;
                                break;
                            case "RM2O":
                                tires[11] = t;
                                break;
                            case "LM3O":
                                tires[12] = t;
                                break;
                            case "LM3I":
                                tires[13] = t;
                                break;
                            case "RM3I":
                                tires[14] = t;
                                break;
                            case "RM3O":
                                tires[15] = t;
                                break;
                            case "LRO":
                                // For a two-axle trailer without a spare numInnerTires is 0, so
                                // LRO lands in slot 4 right after the front set.
                                tires[4 + numInnerTires] = t;
                                break;
                            case "LRI":
                                tires[5 + numInnerTires] = t;
                                break;
                            case "RRI":
                                tires[6 + numInnerTires] = t;
                                break;
                            case "RRO":
                                tires[7 + numInnerTires] = t;
                                break;
                            case "SPARE":
                                tires[8 + numInnerTires] = t;
                                break;
                        }
                    }
                }
                // Ensures no slot is left null after the assignments by putting a blank Tire in
                // any null slot.
                for (int i = 0; i < tires.Count; i++)
                {
                    if (tires[i] == null)
                    {
                        tires[i] = new Tire();
                    }
                }
            }
            catch (IndexOutOfRangeException)
            {
                DisplayAlert("Error", "Index out of bounds exception. Trailer tires failed to organize correctly", DISPLAY_ALERT_OK_BUTTON_TEXT);

            }
            catch (Exception)
            {
                DisplayAlert("Error", "Trailer tires failed to organize correctly. Error Code #203984", DISPLAY_ALERT_OK_BUTTON_TEXT);
            }
            return tires;
        }

        /// <summary>
        /// Inserts each spare into allTires, changing and returning the same list. A truck spare
        /// goes to index 1, right after the first tire, when the truck allows spares. A trailer
        /// spare goes right after the last tire carrying that trailer's number: for [T1, T1, T2,
        /// T2, T2] a T2 spare lands at index 5. If no tire of that trailer is present, the spare
        /// lands at index 1. A spare matching no unit with SpareTire on is not inserted.
        /// </summary>
        List<Tire> InsertSpares(List<Tire> allTires, List<Tire> savedSpares)
        {
            foreach (Tire t in savedSpares)
            {
                if (CurrentInspection.Truck != null && t.UnitNumber == CurrentInspection.Truck.UnitNumber && CurrentInspection.Truck.SpareTire)
                {
                    allTires.Insert(1, t);
                }
                else
                {
                    int index = 0;
                    foreach (Trailer trailer in viewModel.Trailers)
                    {
                        if (t.UnitNumber == trailer.TrailerNumber && trailer.SpareTire)
                        {
                            for (int i = 0; i < allTires.Count; i++)
                            {
                                if (allTires[i].UnitNumber == trailer.TrailerNumber)
                                {
                                    index = i;
                                }
                            }
                            allTires.Insert(index + 1, t);
                        }
                    }
                }
            }
            return allTires;
        }

        /// <summary>
        /// Places the LM2O-group tires by code in this order: LFO, LM1I, LM1O, LM2I, LM2O, LRI,
        /// LRO, RRI, RRO, RM2I, RM2O, RM1I, RM1O, RFO. That is fourteen positions, in an array
        /// sized to the input. A position whose code is absent stays null. When tires from more
        /// than one such trailer are present, a later tire with the same code overwrites the
        /// earlier one.
        /// </summary>
        List<Tire> SortChasis4Tires(List<Tire> allChasis4Tires)
        {
            Tire[] sortedTires = new Tire[allChasis4Tires.Count];
            for (int i = 0; i < allChasis4Tires.Count; i++)
            {
                if (allChasis4Tires[i].Code == "LFO")
                {
                    sortedTires[0] = allChasis4Tires[i];
                }
                else if (allChasis4Tires[i].Code == "LM1I")
                {
                    sortedTires[1] = allChasis4Tires[i];
                }
                else if (allChasis4Tires[i].Code == "LM1O")
                {
                    sortedTires[2] = allChasis4Tires[i];
                }
                else if (allChasis4Tires[i].Code == "LM2I")
                {
                    sortedTires[3] = allChasis4Tires[i];
                }
                else if (allChasis4Tires[i].Code == "LM2O")
                {
                    sortedTires[4] = allChasis4Tires[i];
                }
                else if (allChasis4Tires[i].Code == "LRI")
                {
                    sortedTires[5] = allChasis4Tires[i];
                }
                else if (allChasis4Tires[i].Code == "LRO")
                {
                    sortedTires[6] = allChasis4Tires[i];
                }
                else if (allChasis4Tires[i].Code == "RRI")
                {
                    sortedTires[7] = allChasis4Tires[i];
                }
                else if (allChasis4Tires[i].Code == "RRO")
                {
                    sortedTires[8] = allChasis4Tires[i];
                }
                else if (allChasis4Tires[i].Code == "RM2I")
                {
                    sortedTires[9] = allChasis4Tires[i];
                }
                else if (allChasis4Tires[i].Code == "RM2O")
                {
                    sortedTires[10] = allChasis4Tires[i];
                }
                else if (allChasis4Tires[i].Code == "RM1I")
                {
                    sortedTires[11] = allChasis4Tires[i];
                }
                else if (allChasis4Tires[i].Code == "RM1O")
                {
                    sortedTires[12] = allChasis4Tires[i];
                }
                else if (allChasis4Tires[i].Code == "RFO")
                {
                    sortedTires[13] = allChasis4Tires[i];
                }
            }
            return sortedTires.ToList();
        }
        /// <summary>
        /// Places tires by list position and Seq, with the first tire at the front and the second
        /// at the end. For later tires, position is i + 1, and Seq 1 to 4 map to ceil(position/2),
        /// position/2 - 1, size - ceil(position/2) and size - (position/2 - 1). Example: six tires
        /// with Seq 1 to 4 at i 2 to 5 go to slots 2, 1, 3, 4, giving [first, Seq2, Seq1, Seq3,
        /// Seq4, second]. A tire with any other Seq is not placed.
        /// </summary>
        List<Tire> SortTires(List<Tire> allTires)
        {
            // Allocate Size to array
            Tire[] sortedTires = new Tire[allTires.Count];

            // Create local variables for efficiency
            var size = allTires.Count;

            Tire tempTire;
            for (int i = 0; i < size; i++)
            {
                tempTire = allTires[i];
                int position = i + 1;

                // Set Tire Driver
                if (i == 0)
                {
                    sortedTires[i] = tempTire;
                }
                // Set Tire Pass
                else if (i == 1)
                {
                    // With two four-tire axles (size 10), the first axle's Seq 1 to 4 go to slots
                    // 2, 1, 7, 8 and the second's to 4, 3, 5, 6. Seq 1 and 2 fill the front half
                    // going forward, and Seq 3 and 4 fill the back half in reverse, provided each
                    // axle starts at an even i.
                    sortedTires[size - 1] = tempTire;
                }
                else if (tempTire.Seq == 1)
                {
                    int index = (int)Math.Ceiling(position / 2d);
                    sortedTires[index] = tempTire;
                }
                else if (tempTire.Seq == 2)
                {
                    int index = position / 2 - 1;
                    sortedTires[index] = tempTire;
                }
                else if (tempTire.Seq == 3)
                {
                    int index = size - (int)Math.Ceiling(position / 2d);
                    sortedTires[index] = tempTire;
                }
                else if (tempTire.Seq == 4)
                {
                    int index = size - (position / 2 - 1);
                    sortedTires[index] = tempTire;
                }
            }
            return sortedTires.ToList();
        }
        /// <summary>
        /// Same mapping as SortTires without reserving the first and last slots. One four-tire axle
        /// with Seq 1 to 4 at i 0 to 3 (size 4) lands in slots 1, 0, 2, 3, giving [Seq2, Seq1,
        /// Seq3, Seq4].
        /// </summary>
        List<Tire> SortTrailerOnlyTires(List<Tire> allTires)
        {
            // Allocate Size to array
            Tire[] sortedTires = new Tire[allTires.Count];

            // Create local variables for efficiency
            var size = allTires.Count;

            Tire tempTire;
            for (int i = 0; i < size; i++)
            {
                tempTire = allTires[i];
                int position = i + 1;

                if (tempTire.Seq == 1)
                {
                    int index = (int)Math.Ceiling(position / 2d);
                    sortedTires[index] = tempTire;
                }
                else if (tempTire.Seq == 2)
                {
                    int index = position / 2 - 1;
                    sortedTires[index] = tempTire;
                }
                else if (tempTire.Seq == 3)
                {
                    int index = size - (int)Math.Ceiling(position / 2d);
                    sortedTires[index] = tempTire;
                }
                else if (tempTire.Seq == 4)
                {
                    int index = size - (position / 2 - 1);
                    sortedTires[index] = tempTire;
                }
            }
            return sortedTires.ToList();
        }
        /// <summary>
        /// For the truck and each trailer, finds the first tire that is alone on its axle and moves
        /// it to the end of that unit's collection unless it is already last. Only one tire per
        /// unit is moved, and the collection is reordered in place.
        /// </summary>
        void MoveSparesToBottom()
        {
            int foundIndex;
            if (CurrentInspection.Truck != null)
            {
                // For each candidate tire, counts the tires sharing its axle and asks FindSpare
                // whether that count marks a spare.
                foundIndex = CurrentInspection.Truck.Tires.ToList().FindIndex(t => FindSpare(CurrentInspection.Truck.Tires.Count(o => o.Axle == t.Axle)));
                if (foundIndex != -1 && foundIndex != CurrentInspection.Truck.Tires.Count - 1)
                {
                    CurrentInspection.Truck.Tires.Move(foundIndex, CurrentInspection.Truck.Tires.Count - 1);
                }
            }

            foreach (Trailer trailer in viewModel.Trailers)
            {
                foundIndex = trailer.Tires.ToList().FindIndex(t => FindSpare(trailer.Tires.Count(o => o.Axle == t.Axle)));
                if (foundIndex != -1 && foundIndex != trailer.Tires.Count - 1)
                {
                    trailer.Tires.Move(foundIndex, trailer.Tires.Count - 1);
                }

            }
        }
        /// <summary>
        /// A count of exactly one tire on an axle is what marks a spare.
        /// </summary>
        bool FindSpare(int numTires)
        {
            return numTires == 1;
        }
        /// <summary>
        /// Builds one unit card, or returns null when tires is null. The card stacks the unit
        /// label, then an inflation-system label and switch when ATI is true, then one grid per
        /// axle, then the spare button when canSpare is true. Axles come from GetAxleCount(tires)
        /// in order and use tires from the front of the list: counts [2, 4, 1] with canSpare use
        /// tires 0 to 1, 2 to 5, and 6 as the spare. A count other than 2 or 4, or 1 without
        /// canSpare, adds an empty Grid and uses no tire.
        /// </summary>
        Frame CreateAssetFrame(ObservableCollection<Tire> tires, string unitNumber, bool IsTruck, bool ATI, bool canSpare)
        {
            if (tires != null)
            {
                bool isSpare = false;
                Grid spareGrid = null;
                Frame frame = new Frame { Margin = new Thickness(16) };


                StackLayout layout = new StackLayout { Spacing = 0 };
                layout.Children.Add(new Label { Text = unitNumber, FontSize = FONT_SIZE_LARGE, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center });

                if (ATI == true)
                {
                    layout.Children.Add(new Label { Text = "Equipped with Tire Inflation System", FontSize = FONT_SIZE_LARGE, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center });
                    Switch autoFillSwitch = new Switch { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
                    // Turning the switch on sets psi of every tire in this unit to
                    // AUTO_FILL_TIRE_PSI; turning it off leaves the values as they are.
                    autoFillSwitch.Toggled += ((sender, e) =>
                    {
                        if ((sender as Switch).IsToggled)
                        {
                            foreach (Tire _t in tires)
                            {
                                _t.psi = AUTO_FILL_TIRE_PSI;
                            }
                        }
                    });
                    layout.Children.Add(autoFillSwitch);
                }

                int tireCount = 0;
                for (int i = 0; i < GetAxleCount(tires).Count; i++)
                {
                    Grid axle = new Grid();

                    switch (GetAxleCount(tires)[i])
                    {
                        case 2:
                            axle = CreateTwoTireAxle(tires[tireCount], tires[tireCount + 1], IsTruck);
                            tireCount += 2;
                            break;

                        case 4:
                            axle = CreateFourTireAxle(tires[tireCount], tires[tireCount + 1], tires[tireCount + 2], tires[tireCount + 3], IsTruck);
                            tireCount += 4;
                            break;

                        // A single-tire axle is drawn as the spare only when the unit allows
                        // spares, and its grid is handed to the spare button.
                        case 1 when canSpare == true:
                            axle = CreateSpareLayout(tires[tireCount]);
                            spareGrid = axle;
                            tireCount += 1;
                            isSpare = true;
                            break;
                    }

                    layout.Children.Add(axle);
                }

                // The button carries the unit's tires, spare grid and number so Spare_Clicked can
                // act without looking up the unit. Its text starts as Remove Spare only when a
                // spare row was drawn, and Spare_Clicked reads that text as state. It must stay
                // the layout's last child, since a new spare grid is inserted just before it.
                if (canSpare)
                {
                    // ADD SPARE TIRE BUTTON
                    SpareTireButton spareTireButton = new SpareTireButton
                    {
                        Tires = tires,
                        SpareGrid = spareGrid,
                        UnitNumber = unitNumber,
                        WidthRequest = 200,
                        Text = isSpare == true ? "Remove Spare" : "Add Spare",
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.Center,
                        IsEnabled = !viewModel.READ_ONLY
                    };

                    spareTireButton.Clicked += Spare_Clicked;
                    layout.Children.Add(spareTireButton);
                }

                frame.Content = layout;

                return frame;
            }
            return null;
        }

        /// <summary>
        /// Toggles a spare on the unit behind the clicked button, choosing add or remove from the
        /// button's text, which must match the strings set in CreateAssetFrame.
        /// </summary>
        void Spare_Clicked(object sender, EventArgs e)
        {
            var button = sender as SpareTireButton;

            if (button.Text == "Add Spare")
            {
                // The new spare has axle 0, Seq 0 and SPARE_CODE, so later rebuilds treat it as a
                // spare, and it carries the button's unit number for InsertSpares and RemoveTire.
                Tire spare = new Tire
                {
                    Axle = 0,
                    Seq = 0,
                    Code = SPARE_CODE,
                    psi = 0,
                    treadDepth = "0",
                    Reviewed = false,
                    UnitNumber = button.UnitNumber,
                    InitialTreadDepth = HIGHEST_TREAD_DEPTH_ALLOWED
                };

                // The spare joins the button's Tires and, through InsertSpares, AllTires. Its grid
                // is then inserted just above the button, which is the layout's last child.
                button.Tires.Add(spare);
                AllTires = InsertSpares(AllTires, new List<Tire> { spare });
                Grid sparegrid = CreateSpareLayout(button.Tires.Last());
                button.SpareGrid = sparegrid;
                StackLayout parent = button.Parent as StackLayout;
                parent.Children.Insert(parent.Children.Count - 1, sparegrid);

                button.Text = "Remove Spare";
            }
            else
            {
                Tire toRemove = null;

                // Removal targets the spare with this unit's number in AllTires, the last one if
                // there are several. If none is found, only the button's grid and text are reset.
                foreach (Tire t in AllTires)
                {
                    if (t.UnitNumber == button.UnitNumber)
                    {
                        if (t.Code == SPARE_CODE)
                        {
                            toRemove = t;
                        }
                    }
                }

                if (toRemove != null)
                {
                    RemoveTire(toRemove);
                }

                // SelfDestruct runs whether or not a spare was found. A false result only raises
                // an alert, and the text still flips back to Add Spare.
                if (!button.SelfDestruct())
                {
                    DisplayAlert("Tire Data Error", "Something went wrong with the Add/Remove Spare tire button.", DISPLAY_ALERT_OK_BUTTON_TEXT);
                }

                button.Text = "Add Spare";
            }

        }

        /// <summary>
        /// Removes t from the truck's collection when its unit number matches the truck's, and from
        /// every trailer whose number matches. In each of those cases it is also taken out of
        /// AllTires.
        /// </summary>
        void RemoveTire(Tire t)
        {
            if (CurrentInspection.Truck != null)
            {
                if (t.UnitNumber == CurrentInspection.Truck.UnitNumber)
                {
                    CurrentInspection.Truck.Tires.Remove(t);
                    AllTires.Remove(t);
                }
            }
            foreach (Trailer trailer in CurrentInspection.Trailers)
            {
                if (t.UnitNumber == trailer.TrailerNumber)
                {
                    trailer.Tires.Remove(t);
                    AllTires.Remove(t);
                }
            }
        }

        /// <summary>
        /// Ignored while HaltecOn is true. Otherwise the tapped image switches from its plain
        /// picture to the selected one in either orientation, is remembered as lastpressedImage,
        /// and a TireDataPopupPage is pushed with the image, its tire, this page and AllTires.
        /// </summary>
        async void Handle_Tapped(object sender)
        {
            if (viewModel.HaltecOn == false)
            {
                TireImage image = (TireImage)sender;
                Tire tireInQuestion = image.Tire;

                // Only the two plain pictures have selected variants; an image already showing a
                // status picture keeps it.
                if (image.Source.ToString() == "File: Tire.png")
                {
                    image.Source = "TireSelected.png";
                }
                else if (image.Source.ToString() == "File: TireRotated.png")
                {
                    image.Source = "TireSelectedRotated.png";
                }

                lastpressedImage = image;
                var popup = new TireDataPopupPage(lastpressedImage, tireInQuestion, this, AllTires);
                await PopupNavigation.PushAsync(popup, true);

            }
        }

        /// <summary>
        /// Builds a one-row, five-column grid: the left tire image in column 0, a center grid
        /// across columns 1 to 3, and the right tire image in column 4. The center grid holds psi
        /// labels in row 0, the axle picture across row 1 and tread labels in row 2, with the left
        /// tire in column 0 and the right in column 2. Both images have no side neighbours, which
        /// sends them through the lone-image branch of UpdateTireImages.
        /// </summary>
        Grid CreateTwoTireAxle(Tire leftTire, Tire rightTire, bool IsTruck)
        {
            List<Tire> AllTiresOnAxle = new List<Tire> { leftTire, rightTire };

            // A spare on this axle is reported, but the axle is still drawn.
            if (leftTire.Code == SPARE_CODE || rightTire.Code == SPARE_CODE)
            {
                DisplayAlert("Tire Render Error", "1 Tire in a 2 tire axle is a spare tire", DISPLAY_ALERT_OK_BUTTON_TEXT);
            }

            Grid grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(16)
            };

            Repeat(1, () => grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star }));
            Repeat(5, () => grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star }));

            TireImage leftTireImg = new TireImage
            {
                Tire = leftTire,
                ToTheLeftTire = null,
                ToTheRightTire = null,
                AllTiresOnAxle = AllTiresOnAxle,
                IsTruckTire = IsTruck,
                HorizontalOptions = LayoutOptions.End,
                Source = "Tire.png"
            };

            AddAndSetGridRowCol(0, 0, leftTireImg, grid);

            leftTireImg.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Handle_Tapped(leftTireImg))
            });

            Grid centerGrid = new Grid { ColumnSpacing = 0, Padding = new Thickness(0) };
            Grid.SetColumnSpan(centerGrid, 3);
            AddAndSetGridRowCol(0, 1, centerGrid, grid);

            Repeat(3, () => centerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star }));
            Repeat(3, () => centerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star }));

            Label leftPsiLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                Margin = new Thickness(8, 0, 0, 0)
            };

            // Each label binds a property path on its own tire through its own BindingContext, so
            // it follows that tire rather than the page's view model.
            leftPsiLabel.SetBinding(Label.TextProperty, "psi");
            leftPsiLabel.BindingContext = leftTire;
            AddAndSetGridRowCol(0, 0, leftPsiLabel, centerGrid);

            Label leftTreadLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                Margin = new Thickness(8, 0, 0, 0)
            };

            leftTreadLabel.SetBinding(Label.TextProperty, "treadDepth");

            leftTreadLabel.BindingContext = leftTire;
            AddAndSetGridRowCol(2, 0, leftTreadLabel, centerGrid);

            TireImage axleImg = new TireImage
            {
                Source = "Axle.png",
                HeightRequest = 20,
                ScaleY = 0.5625,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Grid.SetColumnSpan(axleImg, 3);
            AddAndSetGridRowCol(1, 0, axleImg, centerGrid);

            Label rightPsiLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                Margin = new Thickness(0, 0, 8, 0)
            };

            rightPsiLabel.SetBinding(Label.TextProperty, "psi");

            rightPsiLabel.BindingContext = rightTire;
            AddAndSetGridRowCol(0, 2, rightPsiLabel, centerGrid);

            Label rightTreadLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                Margin = new Thickness(0, 0, 8, 0)
            };

            rightTreadLabel.SetBinding(Label.TextProperty, "treadDepth");

            rightTreadLabel.BindingContext = rightTire;
            AddAndSetGridRowCol(2, 2, rightTreadLabel, centerGrid);

            TireImage rightTireImg = new TireImage
            {
                Tire = rightTire,
                ToTheLeftTire = null,
                ToTheRightTire = null,
                AllTiresOnAxle = AllTiresOnAxle,
                IsTruckTire = IsTruck,
                HorizontalOptions = LayoutOptions.Start,
                Source = "Tire.png"
            };

            AddAndSetGridRowCol(0, 4, rightTireImg, grid);

            rightTireImg.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Handle_Tapped(rightTireImg))
            });

            // Sources are set only after both images exist, because each tire's picture is chosen
            // with the opposite image as its partner.
            leftTireImg.Source = ImageSource.FromFile(TireImage.GetSourceByRule(leftTire, rightTireImg));
            rightTireImg.Source = ImageSource.FromFile(TireImage.GetSourceByRule(rightTire, leftTireImg));
            TireImages.Add(leftTireImg);
            TireImages.Add(rightTireImg);

            return grid;
        }

        /// <summary>
        /// Builds a three-column grid. A right-aligned stack holds the left outer labels and the
        /// left outer and left inner images. A center grid puts the inner psi and tread labels
        /// around the axle picture. A left-aligned stack holds the right inner and right outer
        /// images followed by their labels. The images form two side pairs, left out with left in
        /// and right in with right out, which UpdateTireImages recolors together.
        /// </summary>
        Grid CreateFourTireAxle(Tire leftTireOut, Tire leftTireIn, Tire rightTireIn, Tire rightTireOut, bool IsTruck)
        {
            List<Tire> AllTiresOnAxle = new List<Tire> { leftTireOut, leftTireIn, rightTireIn, rightTireOut };  // Order needs to stay the same for this list. Used to determine images of tires on axle

            if (leftTireIn.Code == SPARE_CODE || leftTireOut.Code == SPARE_CODE || rightTireIn.Code == SPARE_CODE || rightTireOut.Code == SPARE_CODE)
            {
                DisplayAlert("Tire Render Error", "1 Tire in a 4 tire axle is a spare tire", DISPLAY_ALERT_OK_BUTTON_TEXT);
            }

            GridLengthTypeConverter lengthConverter = new GridLengthTypeConverter();

            Grid grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(16)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The 1* widths parsed here equal GridLength.Star, so all three columns share the
            // width evenly.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)lengthConverter.ConvertFromInvariantString("1*") });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)lengthConverter.ConvertFromInvariantString("1*") });

            StackLayout leftStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                Spacing = 4
            };

            AddAndSetGridRowCol(0, 0, leftStack, grid);

            Grid gridLeft = new Grid { ColumnSpacing = 0, Padding = 0, HorizontalOptions = LayoutOptions.End };
            Repeat(1, () => gridLeft.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star }));
            Repeat(3, () => gridLeft.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto }));

            Label leftPsiLabelOut = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                Margin = new Thickness(0, 0, 8, 0)
            };

            leftPsiLabelOut.SetBinding(Label.TextProperty, "psi");
            leftPsiLabelOut.BindingContext = leftTireOut;
            AddAndSetGridRowCol(0, 0, leftPsiLabelOut, gridLeft);

            Label leftTreadLabelOut = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                Margin = new Thickness(0, 0, 8, 0)
            };

            leftTreadLabelOut.SetBinding(Label.TextProperty, "treadDepth");

            leftTreadLabelOut.BindingContext = leftTireOut;
            AddAndSetGridRowCol(2, 0, leftTreadLabelOut, gridLeft);

            // ToTheRightTire makes this image the left half of the left pair; leftTireImgIn below
            // points back through ToTheLeftTire.
            TireImage leftTireImgOut = new TireImage
            {
                AllTiresOnAxle = AllTiresOnAxle,
                Tire = leftTireOut,
                ToTheLeftTire = null,
                ToTheRightTire = leftTireIn,
                IsTruckTire = IsTruck,
                Source = "Tire.png"
            };

            leftTireImgOut.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Handle_Tapped(leftTireImgOut))
            });

            TireImage leftTireImgIn = new TireImage
            {
                AllTiresOnAxle = AllTiresOnAxle,
                Tire = leftTireIn,
                ToTheLeftTire = leftTireOut,
                ToTheRightTire = null,
                IsTruckTire = IsTruck,
                Source = "Tire.png"
            };

            leftTireImgIn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Handle_Tapped(leftTireImgIn))
            });

            leftStack.Children.Add(gridLeft);
            leftStack.Children.Add(leftTireImgOut);
            leftStack.Children.Add(leftTireImgIn);

            Grid centerGrid = new Grid { ColumnSpacing = 0, Padding = new Thickness(0) };

            AddAndSetGridRowCol(0, 1, centerGrid, grid);

            Repeat(3, () => centerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star }));
            Repeat(3, () => centerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star }));

            Label leftInPsi = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black,
                Margin = new Thickness(8, 0, 0, 0)
            };

            leftInPsi.SetBinding(Label.TextProperty, "psi");
            leftInPsi.BindingContext = leftTireIn;
            AddAndSetGridRowCol(0, 0, leftInPsi, centerGrid);

            Label leftTreadLabelIn = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                Margin = new Thickness(8, 0, 0, 0)
            };

            leftTreadLabelIn.SetBinding(Label.TextProperty, "treadDepth");

            leftTreadLabelIn.BindingContext = leftTireIn;
            AddAndSetGridRowCol(2, 0, leftTreadLabelIn, centerGrid);

            TireImage axleImg = new TireImage
            {
                Source = "Axle.png",
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Grid.SetColumnSpan(axleImg, 3);
            AddAndSetGridRowCol(1, 0, axleImg, centerGrid);

            Label rightInPsi = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                Margin = new Thickness(0, 0, 8, 0)
            };

            rightInPsi.SetBinding(Label.TextProperty, "psi");
            rightInPsi.BindingContext = rightTireIn;
            AddAndSetGridRowCol(0, 2, rightInPsi, centerGrid);

            Label rightTreadLabelIn = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                Margin = new Thickness(0, 0, 8, 0)
            };

            rightTreadLabelIn.SetBinding(Label.TextProperty, "treadDepth");

            rightTreadLabelIn.BindingContext = rightTireIn;
            AddAndSetGridRowCol(2, 2, rightTreadLabelIn, centerGrid);

            StackLayout rightStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 4
            };

            AddAndSetGridRowCol(0, 2, rightStack, grid);

            TireImage rightTireImgIn = new TireImage   // Tire towards middle of unit
            {
                AllTiresOnAxle = AllTiresOnAxle,
                Tire = rightTireIn,
                ToTheLeftTire = null,
                ToTheRightTire = rightTireOut,
                IsTruckTire = IsTruck,
                Source = "Tire.png"
            };

            rightTireImgIn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Handle_Tapped(rightTireImgIn))
            });

            TireImage rightTireImgOut = new TireImage   // Tire towards end of unit
            {
                AllTiresOnAxle = AllTiresOnAxle,
                Tire = rightTireOut,
                ToTheLeftTire = rightTireIn,
                ToTheRightTire = null,
                IsTruckTire = IsTruck,
                Source = "Tire.png"
            };

            rightTireImgOut.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Handle_Tapped(rightTireImgOut))
            });

            Grid gridRight = new Grid { ColumnSpacing = 0, Padding = 0 };

            Repeat(1, () => gridRight.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star }));
            Repeat(3, () => gridRight.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto }));

            Label rightPsiLabelOut = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                Margin = new Thickness(8, 0, 0, 0)
            };

            rightPsiLabelOut.SetBinding(Label.TextProperty, "psi");
            rightPsiLabelOut.BindingContext = rightTireOut;
            AddAndSetGridRowCol(0, 0, rightPsiLabelOut, gridRight);

            Label rightTreadLabelOut = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                Margin = new Thickness(8, 0, 0, 0)
            };

            rightTreadLabelOut.SetBinding(Label.TextProperty, "treadDepth");

            rightTreadLabelOut.BindingContext = rightTireOut;
            AddAndSetGridRowCol(2, 0, rightTreadLabelOut, gridRight);

            // Pair sources are applied first. The across-axle result is then laid over them
            // through SafeSetSource so it can only raise a pair's severity, the same sequence
            // UpdateTireImages repeats on later appearances.
            string[] pairSources = TireImage.GetSourceByRuleForPairs(leftTireOut, leftTireIn, IsTruck);
            leftTireImgOut.Source = ImageSource.FromFile(pairSources[0]);
            leftTireImgIn.Source = ImageSource.FromFile(pairSources[1]);

            pairSources = TireImage.GetSourceByRuleForPairs(rightTireIn, rightTireOut, IsTruck);
            rightTireImgIn.Source = ImageSource.FromFile(pairSources[0]);
            rightTireImgOut.Source = ImageSource.FromFile(pairSources[1]);


            // Order of images in the list is left out, left in, right in, right out
            string[] sources = TireImage.GetSourceByRuleForPairsAcrossAxle(leftTireOut, leftTireIn, rightTireIn, rightTireOut, IsTruck);
            SafeSetSource(leftTireImgOut, sources[0]);
            SafeSetSource(leftTireImgIn, sources[1]);
            SafeSetSource(rightTireImgIn, sources[2]);
            SafeSetSource(rightTireImgOut, sources[3]);

            rightStack.Children.Add(rightTireImgIn);
            rightStack.Children.Add(rightTireImgOut);
            rightStack.Children.Add(gridRight);

            // Registered in left out, left in, right in, right out order. UpdateTireImages needs
            // the right outer image last so its across-axle pass runs after both pairs are
            // refreshed.
            TireImages.Add(leftTireImgOut);
            TireImages.Add(leftTireImgIn);
            TireImages.Add(rightTireImgIn);
            TireImages.Add(rightTireImgOut);

            return grid;
        }

        /// <summary>
        /// Builds the spare row with a hidden psi label, the rotated tire picture, and a tread
        /// label shown only when RecordingSpareData is on. The image is not added to TireImages, so
        /// UpdateTireImages never changes its source.
        /// </summary>
        Grid CreateSpareLayout(Tire tire)
        {
            // A tire that is not a spare is reported, but it is still drawn as one.
            if (tire.Code != SPARE_CODE)
            {
                DisplayAlert("Tire Render Error", "1 Spare tire is not a spare", DISPLAY_ALERT_OK_BUTTON_TEXT);
            }

            Grid grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(16)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Label leftPsiLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                TextColor = Color.Black,
                Margin = new Thickness(0, 0, 8, 0)
            };

            leftPsiLabel.SetBinding(Label.TextProperty, "psi");
            leftPsiLabel.BindingContext = tire;
            AddAndSetGridRowCol(0, 0, leftPsiLabel, grid);

            TireImage spareImage = new TireImage
            {
                Tire = tire,
                Source = "TireRotated.png"
            };

            // Taps on the spare open the popup only while spare data is being recorded.
            if (RecordingSpareData)
            {
                spareImage.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() => Handle_Tapped(spareImage))
                });
            }

            AddAndSetGridRowCol(0, 1, spareImage, grid);

            Label treadLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black,
                Margin = new Thickness(8, 0, 0, 0)
            };

            treadLabel.SetBinding(Label.TextProperty, "treadDepth");

            treadLabel.BindingContext = tire;
            AddAndSetGridRowCol(0, 2, treadLabel, grid);

            // The spare's psi label is always hidden.
            leftPsiLabel.IsVisible = false;
            treadLabel.IsVisible = RecordingSpareData;

            return grid;
        }
    }
}
