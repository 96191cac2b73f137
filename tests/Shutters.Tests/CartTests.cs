/*
 * UI tests for the cart screen and what surrounds it: customer and dealer entry, failed logins,
 * cart rows and totals, the per-item menu, clearing, the right-drawer price settings, order mail,
 * left-drawer navigation and the admin element list. Each test drives the app through Host with
 * taps, typed text and menu picks, then checks views, toasts, the mail and the static order list.
 * Prices are read from the screen before an item is added, so the assertions check how figures
 * combine rather than fixed sums. Where a test stops the price server and enters again, it checks
 * what outlasts that restart.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Xunit;

namespace Shutters.Tests
{
    public class CartTests : AppTest
    {
        /// <summary>
        /// Reads the cart model itself, so these checks do not depend on how the list renders.
        /// </summary>
        static List<Product> Order => OrderListActivity.order;

        [Fact]
        public void CustomerEntryOpensEditorOverCartWithoutDealerFigures()
        {
            EnterAsCustomer();
            Assert.IsType<EditorActivity>(Host.Current);
            Host.Back();
            Assert.IsType<OrderListActivity>(Host.Current);
            // A customer sees neither the dealer-price nor the margin footer, and the dealer-price
            // checkbox is Gone rather than merely unchecked, while the recommended price stays
            // visible.
            Assert.False(Shown(Resource.Id.footerDealerPriceLayout));
            Assert.False(Shown(Resource.Id.footerMarginLayout));
            Assert.Equal(ViewStates.Gone, View<View>(Resource.Id.DealerPriceCB).Visibility);
            Assert.True(Shown(Resource.Id.recomendedPrice));
        }

        [Fact]
        public void WrongLoginOrPasswordKeepsLauncher()
        {
            StartServer();
            Host.Launch(typeof(MainActivity));
            // Two rejected pairs, an empty login and login 5 with a letters-only password; each
            // must leave the launcher in front with the wrong_login_password toast.
            foreach (var (login, password) in new[] { ("", "0000"), ("5", "abc") })
            {
                Host.TypeText(Resource.Id.loginEdit, login);
                Host.TypeText(Resource.Id.passwordEdit, password);
                Host.Tap(Resource.Id.logWithPass);
                Assert.Equal(S(Resource.String.wrong_login_password), Host.Toasts.Last());
                Assert.IsType<MainActivity>(Host.Current);
            }
            // Exactly two toasts means each attempt raised one and nothing else was toasted.
            Assert.Equal(2, Host.Toasts.Count);
            Assert.Equal(UserType.NotLoggedIn, Persistance.userType);
        }

        [Fact]
        public void LoginIsKeptWithoutItsPassword()
        {
            EnterAsDealer();
            // Saving keeps the login but stores no password preference, so relaunching the
            // launcher refills only the login field.
            SideDrawer.SaveLoginPassword("123", "4321");
            Assert.Null(Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Host.Current).GetString("password", null));
            Host.Launch(typeof(MainActivity));
            Assert.Equal(("123", ""), (Text(Resource.Id.loginEdit), Text(Resource.Id.passwordEdit)));
        }

        [Fact]
        public void CartListsItemsAndTotals()
        {
            EnterAsDealer();
            Host.Back();
            // The order button stays hidden while the cart is empty.
            Assert.False(Shown(Resource.Id.orderButton));
            Host.Menu(Resource.Id.addButton);
            Host.TypeText(Resource.Id.widthEdit, "2000");
            Host.Pick(Resource.Id.colorSpinner, 1);
            // Prices are captured from the editor before each add so the cart rows can be matched
            // against the same strings.
            string d1 = Price(Text(Resource.Id.dealerPriceText)), r1 = Price(Text(Resource.Id.priceText));
            Host.Tap(Resource.Id.addToCartButton);
            Host.Menu(Resource.Id.addButton);
            Host.TypeText(Resource.Id.amountEdit, "2");
            // The second item keeps the default white 1000 by 1000 but has amount 2 and outside
            // mounting, shown in its row as "на проем".
            Host.Tap(Resource.Id.outsideCB);
            string d2 = Price(Text(Resource.Id.dealerPriceText)), r2 = Price(Text(Resource.Id.priceText));
            Host.Tap(Resource.Id.addToCartButton);

            Assert.Equal(new[] {
                $"1 | Коричневый | 2000 | x | 1000 | мм | в проем | Ленточное | P39 | Количество | 1 | шт | Цена дилера | {d1} | USD | Цена | {r1} | USD",
                $"2 | Белый | 1000 | x | 1000 | мм | на проем | Ленточное | P39 | Количество | 2 | шт | Цена дилера | {d2} | USD | Цена | {r2} | USD" }, Rows());
            Assert.True(Shown(Resource.Id.orderButton));
            // The total counts pieces, not rows: 1 + 2 = 3.
            Assert.Equal("3", Text(Resource.Id.totalAmoutNumber));
            // defaultDealerExtra is a percent, so 20 would give 0.2; d2 is already the price of
            // both pieces, because the dealer total must equal the plain sum of the row prices.
            double extra = DataBase.priceBase.defaultDealerExtra / 100.0, dealer = Num(d1) + Num(d2);
            // Row prices carry the markup: a dealer price of 100 with extra 0.2 must show 120 as
            // the price.
            Near(Num(d1) * (1 + extra), Num(r1));
            Near(dealer, Num(Resource.Id.totalDeliverPrice));
            Near(dealer * (1 + extra), Num(Resource.Id.recomendedPrice));
            // The margin must agree both as recommended minus dealer total and as dealer total
            // times extra.
            Near(Num(Resource.Id.recomendedPrice) - Num(Resource.Id.totalDeliverPrice), Num(Resource.Id.totalMarginNumber));
            Near(dealer * extra, Num(Resource.Id.totalMarginNumber));
        }

        [Fact]
        public void ItemMenuEditsDuplicatesDeletes()
        {
            EnterAsCustomer();
            // The default 1000 item goes in first and a 2000 one second, so row 0 is 1000, row 1
            // is 2000 and row 2 is the footer.
            Host.Tap(Resource.Id.addToCartButton);
            Host.Menu(Resource.Id.addButton);
            Host.TypeText(Resource.Id.widthEdit, "2000");
            Host.Tap(Resource.Id.addToCartButton);
            string edit = S(Resource.String.edit), dup = S(Resource.String.dublicate), del = S(Resource.String.delete);

            Host.Row(Resource.Id.paramsListView, 2);    // the footer row has no menu
            Host.Hold(Resource.Id.paramsListView, 2);
            Assert.DoesNotContain("menu:", Host.Describe());
            Host.Row(Resource.Id.paramsListView, 1);
            Assert.Contains($"menu: {edit} | {dup} | {del}", Host.Describe());
            // Edit opens the editor filled from row 1; going Back leaves the cart unchanged, as
            // the widths checked after the duplicate show.
            Host.Choose(edit);
            Assert.IsType<EditorActivity>(Host.Current);
            Assert.Equal("2000", Text(Resource.Id.widthEdit));
            Host.Back();

            Host.Hold(Resource.Id.paramsListView, 1);
            Host.Choose(dup);
            // Duplicating row 1 adds a third 2000 item; since its neighbours are both 2000, this
            // does not show where the copy is placed.
            Assert.Equal(new[] { 1000, 2000, 2000 }, Order.Select(p => ((Shutter)p).width));
            Host.Hold(Resource.Id.paramsListView, 0);
            Host.Choose(del);
            Assert.Equal(new[] { 2000, 2000 }, Order.Select(p => ((Shutter)p).width));
            // After deleting row 0 the rows are renumbered from 1; the first 16 characters hold
            // number, colour and width.
            Assert.Equal(new[] { "1 | Белый | 2000", "2 | Белый | 2000" }, Rows().Select(r => r.Substring(0, 16)));
            Assert.Equal("2", Text(Resource.Id.totalAmoutNumber));
        }

        [Fact]
        public void ClearCartAsksFirst()
        {
            EnterAsCustomer();
            Host.Tap(Resource.Id.addToCartButton);
            Host.Menu(Resource.Id.clearCart);
            Assert.Contains(S(Resource.String.clear_cart_message), Host.Describe());
            // Answering NO leaves both the model and the list untouched.
            Host.Choose(S(Resource.String.NO));
            Assert.Single(Order);
            Assert.Single(Rows());
            Host.Menu(Resource.Id.clearCart);
            Host.Choose(S(Resource.String.YES));
            Assert.Empty(Order);
            Assert.Empty(Rows());
            Assert.False(Shown(Resource.Id.orderButton));
            // A new row appears after a clear, so the list still follows the order once emptied.
            Host.Menu(Resource.Id.addButton);
            Host.Tap(Resource.Id.addToCartButton);
            Assert.Single(Rows());
        }

        [Fact]
        public void RightDrawerSettingsApplyAndSurviveRestart()
        {
            EnterAsDealer();
            Host.Tap(Resource.Id.addToCartButton);
            // price is the item's price in USD; 41.25 is the rate the page named in the comment
            // gives.
            double price = ((Shutter)Order[0]).Price, rate = 41.25;   // stubs/PriceServer/currency.html
            Host.Menu(Resource.Id.authorsButton);
            Assert.Equal("41.25", Text(Resource.Id.ExchangeRateTV));
            Host.Tap(Resource.Id.UAH_RB);
            string uah = S(Resource.String.CurrencyHryvnya);
            // In hryvnia each figure is multiplied by the rate: a 10 USD item shows 412.5.
            Near(price * rate, Num(Resource.Id.itemDeliverPriceValue));
            Assert.Equal((uah, uah), (Text(Resource.Id.itemDeliverCurrency), Text(Resource.Id.recAmount2)));
            Host.TypeText(Resource.Id.DealerExtraPercentET, "50");
            // With a 50 percent extra that 412.5 becomes 618.75 recommended and 206.25 margin.
            Near(price * rate * 1.5, Num(Resource.Id.itemRecPriceValue));
            Near(price * rate * 0.5, Num(Resource.Id.totalMarginNumber));
            // Unchecking dealer prices hides every dealer figure and the margin but keeps the
            // recommended price.
            Host.Tap(Resource.Id.DealerPriceCB);
            foreach (var id in new[] { Resource.Id.itemDeliverPriceValue, Resource.Id.totalDeliverPrice, Resource.Id.totalMarginNumber })
                Assert.False(Shown(id));
            Assert.True(Shown(Resource.Id.itemRecPriceValue));

            // Entering again with the server stopped checks that currency, the unchecked box and
            // the 50 percent extra were kept, not just held in memory.
            StopServer();
            EnterAsDealer();
            Assert.False(Shown(Resource.Id.dealerPriceText));
            // The editor price is already in hryvnia with the extra applied, printed with at most
            // two decimals.
            Assert.Equal($"{S(Resource.String.price)}: {price * rate * 1.5:0.##} {uah}", Text(Resource.Id.priceText));
            Host.Tap(Resource.Id.addToCartButton);
            Assert.True(View<RadioButton>(Resource.Id.UAH_RB).Checked);
            Assert.False(View<CheckBox>(Resource.Id.DealerPriceCB).Checked);
            Assert.Equal("50", Text(Resource.Id.DealerExtraPercentET));
            Assert.False(Shown(Resource.Id.totalDeliverPrice));
            Near(price * rate * 1.5, Num(Resource.Id.recomendedPrice));
        }

        [Fact]
        public void SendOrderMailsCustomerAndDealerOrders()
        {
            EnterAsCustomer();
            Host.Tap(Resource.Id.addToCartButton);
            Host.Tap(Resource.Id.orderButton);
            // Host.Mail holds the last mail the app asked to send, as recipient, subject and body.
            var (to, subject, body) = Host.Mail.Value;
            Assert.Equal((S(Resource.String.email_to), S(Resource.String.order_email_customer)), (to, subject));
            Assert.Single(Regex.Matches(body, "^" + S(Resource.String.position) + "$", RegexOptions.Multiline));
            // The mail total is the same text as the recommendedPrice view, followed by a dollar
            // sign.
            Assert.EndsWith($"{S(Resource.String.totalPrice)}: {Text(Resource.Id.recomendedPrice)} $\n", body);

            StopServer();
            EnterAsDealer("123");
            Host.Tap(Resource.Id.addToCartButton);
            Host.Menu(Resource.Id.addButton);
            Host.TypeText(Resource.Id.widthEdit, "2000");
            Host.Tap(Resource.Id.addToCartButton);
            Host.Tap(Resource.Id.orderButton);
            (to, subject, body) = Host.Mail.Value;
            // The dealer subject ends with the login used to enter.
            Assert.Equal(S(Resource.String.email_title) + "123", subject);
            // Splitting on the position header gives the text before the first item plus one block
            // per item, in cart order.
            var blocks = body.Split(S(Resource.String.position) + "\n");
            Assert.Equal(3, blocks.Length);
            Assert.Contains($"{S(Resource.String.width)}: 1000 мм\n", blocks[1]);
            Assert.Contains($"{S(Resource.String.width)}: 2000 мм\n", blocks[2]);
            Assert.EndsWith($"{S(Resource.String.totalPriceDealer)}: {Text(Resource.Id.totalDeliverPrice)} $\n", body);
        }

        [Fact]
        public void LeftMenuNavigates()
        {
            EnterAsCustomer();
            Host.Tap(Resource.Id.addToCartButton);
            var drawer = View<DrawerLayout>(Resource.Id.Drawer1);
            var left = View<View>(Resource.Id.LeftDrawer);
            // Nav toggles the left drawer; with it open, Back closes it instead of leaving the
            // cart.
            Host.Nav();
            Assert.True(drawer.IsDrawerOpen(left));
            Host.Nav();
            Assert.False(drawer.IsDrawerOpen(left));
            Host.Nav();
            Host.Back();
            Assert.False(drawer.IsDrawerOpen(left));
            Assert.IsType<OrderListActivity>(Host.Current);

            Host.Nav();
            Host.Tap(Resource.Id.contactsBtn);
            Assert.IsType<ContactsActivity>(Host.Current);
            // Contacts has its own drawer with its own ids, and Back there also only closes it.
            Host.Nav();
            Host.Back();
            Assert.IsType<ContactsActivity>(Host.Current);
            Assert.False(View<DrawerLayout>(Resource.Id.contactsLayout).IsDrawerOpen(View<View>(Resource.Id.leftDrawer)));
            Host.Nav();
            // Returning through the drawer keeps the one added item and leaves the drawer closed.
            Host.Tap(Resource.Id.cartBtn);
            Assert.IsType<OrderListActivity>(Host.Current);
            Assert.Single(Rows());
            Assert.False(drawer.IsDrawerOpen(left));

            Host.Nav();
            Host.Tap(Resource.Id.exitBtn);
            Assert.Null(Host.Current);
        }

        [Fact]
        public void AdminSeesElementBreakdown()
        {
            EnterAsDealer();
            Assert.False(Shown(Resource.Id.detailsText));
            Assert.False(Shown(Resource.Id.elementsButton));

            StopServer();
            // isAdmin is set before the second entry, after which the details text is shown.
            Persistance.isAdmin = true;
            EnterAsDealer("0");
            Assert.True(Shown(Resource.Id.detailsText));
            Host.TypeText(Resource.Id.widthEdit, "5000");
            // A width no profile fits hides the elements button; 2000 brings it back.
            Assert.False(Shown(Resource.Id.elementsButton));
            Host.TypeText(Resource.Id.widthEdit, "2000");
            var s = EditorActivity.shutter;
            Host.Tap(Resource.Id.elementsButton);
            Assert.IsType<ElementsListActivity>(Host.Current);
            var el = ElementsListActivity.elements;
            // The list runs cut elements, then "РАБОТА" with the shutter's work sum, then uncut
            // elements, then "ИТОГО" with the price; work > 0 means at least one cut element comes
            // first.
            int work = el.FindIndex(e => e.description == "РАБОТА");
            Assert.True(work > 0);
            Assert.All(el.Take(work), e => Assert.True(e.NeedCut && e.amountFloat > 0));
            Assert.Equal(s.work, el[work].sumPrice);
            Assert.All(el.Skip(work + 1).SkipLast(1), e => Assert.True(!e.NeedCut && e.amountFloat > 0));
            // Zero-amount elements are left out; the 2 extra rows are "РАБОТА" and "ИТОГО".
            Assert.Equal(s.elements.Count(e => e.amountFloat > 0) + 2, el.Count);
            Assert.Equal(("ИТОГО", s.Price), (el[^1].description, el[^1].sumPrice));
            Assert.Equal(el.Count, Rows().Count);
            // The last row prints the price in invariant culture, so with a point as decimal
            // separator.
            Assert.EndsWith($"| ИТОГО | {s.Price.ToString(CultureInfo.InvariantCulture)}", Rows()[^1]);
        }
    }
}
