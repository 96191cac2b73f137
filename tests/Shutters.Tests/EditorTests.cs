/*
 * UI tests for the shutter editor: how the price line follows width and colour, how an item is
 * added to the cart or replaced when edited from it, how bad or unfitting sizes hide the add
 * button, and how automatic control swaps the lock options for automatic ones. Each test enters
 * the app, changes the form through Host and checks the price text, visible views, the static
 * order list and the cart rows.
 */
using System.Linq;
using Android.App;
using Android.Widget;
using Xunit;

namespace Shutters.Tests
{
    public class EditorTests : AppTest
    {
        [Fact]
        public void CustomerConfiguresShutterAndAddsIt()
        {
            EnterAsCustomer();
            Assert.IsType<EditorActivity>(Host.Current);
            // The price text is captured after each change; width and colour must each alter it.
            string p0 = Text(Resource.Id.priceText);
            Host.TypeText(Resource.Id.widthEdit, "2000");
            string p1 = Text(Resource.Id.priceText);
            Host.Pick(Resource.Id.colorSpinner, 1);
            string p2 = Text(Resource.Id.priceText);
            Assert.NotEqual(p0, p1);
            Assert.NotEqual(p1, p2);
            Assert.StartsWith(S(Resource.String.price) + ": ", p2);
            // A customer is not shown the dealer price line.
            Assert.False(Shown(Resource.Id.dealerPriceText));
            Host.Tap(Resource.Id.addToCartButton);
            Assert.IsType<OrderListActivity>(Host.Current);
            var s = (Shutter)Assert.Single(OrderListActivity.order);
            // Colour index 1 is "Коричневый"; the customer row has no dealer-price columns.
            Assert.Equal((2000, "Коричневый"), (s.width, s.color.title));
            Assert.Equal($"1 | Коричневый | 2000 | x | 1000 | мм | в проем | Ленточное | P39 | Количество | 1 | шт | Цена | {Price(p2)} | USD", Assert.Single(Rows()));
        }

        [Fact]
        public void EditFromCartReplacesItemInPlace()
        {
            EnterAsDealer();
            Host.Pick(Resource.Id.colorSpinner, 1);
            Host.Pick(Resource.Id.profileSpinner, 1);   // P55 by hand, though P39 would fit
            // Outside mounting shows in the row as "на проем".
            Host.Tap(Resource.Id.outsideCB);
            Host.Tap(Resource.Id.addToCartButton);
            Host.Menu(Resource.Id.addButton);
            Host.TypeText(Resource.Id.widthEdit, "2000");
            Host.Tap(Resource.Id.addToCartButton);

            Host.Hold(Resource.Id.paramsListView, 0);
            Host.Choose(S(Resource.String.edit));
            Assert.IsType<EditorActivity>(Host.Current);
            // The editor opens prefilled from row 0, with width and colour index restored.
            Assert.Equal("1000", Text(Resource.Id.widthEdit));
            Assert.Equal(1, View<Spinner>(Resource.Id.colorSpinner).SelectedItemPosition);
            Host.TypeText(Resource.Id.widthEdit, "1500");
            Host.Tap(Resource.Id.addToCartButton);

            // Saving replaces item 0 in place instead of adding a third item.
            Assert.Equal(new[] { 1500, 2000 }, OrderListActivity.order.Select(p => ((Shutter)p).width));
            // The hand-picked P55 is kept after the edit even at 1500.
            Assert.StartsWith("1 | Коричневый | 1500 | x | 1000 | мм | на проем | Ленточное | P55 |", Rows()[0]);
            Assert.StartsWith("2 | Белый | 2000 |", Rows()[1]);
        }

        [Fact]
        public void UnfitOrInvalidSizeHidesAddButton()
        {
            EnterAsCustomer();
            string wrong = S(Resource.String.wrongSize);
            foreach (var (id, value, message) in new[] {
                (Resource.Id.widthEdit, "5000", "нет профиля подходящей ширины"), (Resource.Id.widthEdit, "", wrong),
                (Resource.Id.widthEdit, "abc", wrong), (Resource.Id.widthEdit, "0", wrong), (Resource.Id.heightEdit, "", wrong) })
            {
                // Each bad value shows its message instead of a price and hides the add button;
                // typing 1000 back must restore both.
                Host.TypeText(id, value);
                Assert.Equal(message, Text(Resource.Id.priceText));
                Assert.False(Shown(Resource.Id.addToCartButton));
                Host.TypeText(id, "1000");
                Assert.StartsWith(S(Resource.String.price) + ": ", Text(Resource.Id.priceText));
                Assert.True(Shown(Resource.Id.addToCartButton));
            }
            Host.TypeText(Resource.Id.widthEdit, "4000");   // P55's maxWidth, but mounted outside it adds 100
            Assert.True(Shown(Resource.Id.addToCartButton));
            Host.Tap(Resource.Id.outsideCB);
            Assert.Equal("нет профиля подходящей ширины", Text(Resource.Id.priceText));
            Assert.False(Shown(Resource.Id.addToCartButton));
        }

        [Fact]
        public void AutomaticControlSwapsLockForAutomaticOptions()
        {
            EnterAsCustomer();
            Assert.True(Shown(Resource.Id.lockLayout));
            Assert.False(Shown(Resource.Id.autoLayout));
            // The automatic control is found by its id and picked by title, so the test does not
            // rely on a spinner position.
            var auto = DataBase.priceBase.controlTypes.Find(c => c.id == Persistance.autoControlTypeID).title;
            var items = (ArrayAdapter<string>)View<Spinner>(Resource.Id.controlSpinner).Adapter;
            Host.Pick(Resource.Id.controlSpinner, Enumerable.Range(0, items.Count).First(i => items[i] == auto));
            Assert.True(Shown(Resource.Id.autoLayout));
            Assert.False(Shown(Resource.Id.lockLayout));
            Host.Tap(Resource.Id.addToCartButton);
            // The cart row names the chosen control between pipes.
            Assert.Contains($"| {auto} |", Assert.Single(Rows()));
        }
    }
}
