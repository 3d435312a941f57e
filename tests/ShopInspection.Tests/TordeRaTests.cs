/*
 * Tests TordeRa's Utils, Animations and Navigation helpers with xUnit. Each test runs on UiLoop,
 * which the constructor resets and installs, and calls UiLoop.RunUntilIdle to run queued
 * dispatcher work before asserting. Parallel runs are turned off for the assembly because UiLoop
 * is static state shared by every test.
 */
using System;
using System.Collections.Generic;
using TordeRa;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ShopInspection.Tests
{
    public class TordeRaTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this setup runs before every test.
        /// </summary>
        public TordeRaTests()
        {
            // Reset comes before Install so each test starts from UiLoop's fresh state.
            UiLoop.Reset();
            UiLoop.Install();
        }

        [Fact]
        public void DistanceBetweenGivesMilesKilometresAndNauticalMiles()
        {
            // New York to London: about 3,461 miles
            double miles = Utils.DistanceBetween(40.7128, -74.0060, 51.5074, -0.1278, 'M');
            Assert.InRange(miles, 3450, 3475);
            // Kilometres must equal miles times 1.609344, to 6 decimal places.
            Assert.Equal(miles * 1.609344, Utils.DistanceBetween(40.7128, -74.0060, 51.5074, -0.1278, 'K'), 6);
            // Nautical miles must equal miles times 0.8684.
            Assert.Equal(miles * 0.8684, Utils.DistanceBetween(40.7128, -74.0060, 51.5074, -0.1278, 'N'), 6);
            // Identical points give zero, allowing for error within 3 decimal places.
            Assert.Equal(0, Utils.DistanceBetween(10, 20, 10, 20, 'M'), 3);
        }

        [Fact]
        public void StringHelpersRoundTrip()
        {
            // The check mark is not ASCII, so this round trip covers multi-byte characters.
            Assert.Equal("Truck 42 ✓", Utils.Base64Decode(Utils.Base64Encode("Truck 42 ✓")));
            // The 4 bytes of "shop" encode to 8 characters, with two '=' padding the last 1-byte
            // group.
            Assert.Equal("c2hvcA==", Utils.Base64Encode("shop"));
            // The SecureString length counts characters, so "secret" gives 6.
            Assert.Equal(6, Utils.ConvertStringToSecureString("secret").Length);
            int count = 0;
            Utils.Repeat(4, () => count++);
            Assert.Equal(4, count);
        }

        [Fact]
        public void ColorFromToMovesEachChannelTowardsTheTarget()
        {
            var from = Color.FromRgb(96, 88, 101);
            var to = Color.FromRgb(176, 0, 34);
            Assert.Equal(from, Utils.ColorFromTo(from, to, 0));
            Assert.Equal(to, Utils.ColorFromTo(from, to, 1));
            var half = Utils.ColorFromTo(from, to, 0.5);
            // Each channel lands midway: 96 and 176 give 136, 88 and 0 give 44, and 101 and 34
            // give 67.5, which is expected as 67.
            Assert.Equal(Color.FromRgb(136, 44, 67), half);
        }

        class Node { public string Name = "n"; public Node Next; }

        [Fact]
        public void SerializeObjectToJsonIgnoresReferenceLoops()
        {
            var node = new Node();
            // The node points to itself, forming a reference loop.
            node.Next = node;
            var content = Utils.SerializeObjectToJson(node);
            // The looping Next property is left out, so only Name is serialized.
            Assert.Equal("{\"Name\":\"n\"}", content.ReadAsStringAsync().Result);
            Assert.Equal("application/json", content.Headers.ContentType.MediaType);
        }

        [Fact]
        public void RunDelayedFiresOnceOnTheDispatcher()
        {
            var runs = new List<TimeSpan>();
            var start = UiLoop.Now;
            Utils.RunDelayed(200, () => runs.Add(UiLoop.Now - start));
            // Nothing runs before the dispatcher is driven.
            Assert.Empty(runs);
            UiLoop.RunUntilIdle();
            // The action runs once, 200 ms after start on UiLoop's clock.
            Assert.Equal(new[] { TimeSpan.FromMilliseconds(200) }, runs);
        }

        [Fact]
        public void IsPortraitComparesWidthAndHeight()
        {
            var page = new ContentPage();
            // A width of 600 is less than a height of 800, so the page counts as portrait.
            page.Layout(new Rectangle(0, 0, 600, 800));
            Assert.True(Utils.IsPortrait(page));
            page.Layout(new Rectangle(0, 0, 800, 600));
            Assert.False(Utils.IsPortrait(page));
        }

        [Fact]
        public void CorrectNavBarColorMovesTheGreyBarToRed()
        {
            var page = new ContentPage();
            // Wrapping the page in a NavigationPage gives CorrectNavBarColor a bar to reach.
            var navigation = new NavigationPage(page) { BarBackgroundColor = Color.FromRgb(96, 88, 101) };
            Utils.CorrectNavBarColor(page);
            UiLoop.RunUntilIdle();
            // The grey bar becomes the same red used in the colour-blend test.
            Assert.Equal(Color.FromRgb(176, 0, 34), navigation.BarBackgroundColor);

            // A bar that is not grey must stay unchanged.
            var other = new NavigationPage(new ContentPage()) { BarBackgroundColor = Color.Blue };
            Utils.CorrectNavBarColor((ContentPage)other.RootPage);
            UiLoop.RunUntilIdle();
            Assert.Equal(Color.Blue, other.BarBackgroundColor);
        }

        [Fact]
        public void AnimationsApplyTheirFinalValues()
        {
            var button = new Button { FontSize = 20 };
            Animations.HideButtonWithScale(button);
            UiLoop.RunUntilIdle();
            Assert.Equal(0.01, button.Scale, 6);
            Assert.False(button.IsVisible);

            var pressed = new Button { FontSize = 20 };
            Animations.AnimateButtonPressed(pressed);
            UiLoop.RunUntilIdle();
            // Pressing shrinks the font from 20 to 18, and releasing restores 20.
            Assert.Equal(18, pressed.FontSize, 6);
            Animations.AnimateButtonReleased(pressed);
            UiLoop.RunUntilIdle();
            Assert.Equal(20, pressed.FontSize, 6);

            var frame = new Frame();
            Animations.AnimateScaleBounceInOut(frame);
            UiLoop.RunUntilIdle();
            Assert.True(frame.IsVisible);
            // The bounce ends visible at full scale.
            Assert.Equal(1, frame.Scale, 6);
        }

        [Fact]
        public void ChangePagePushesOntoTheNavigationPage()
        {
            var first = new ContentPage();
            var navigation = new NavigationPage(first);
            var second = new ContentPage();
            TordeRa.Navigation.ChangePage(first, second);
            UiLoop.RunUntilIdle();
            Assert.Same(second, navigation.CurrentPage);
            // The stack holds both pages, so the new page is pushed and does not replace the
            // first.
            Assert.Equal(2, navigation.Navigation.NavigationStack.Count);
        }
    }
}
