/*
 * Gives every test an isolated app: a fresh temp folder used as HOME, the static login and price
 * state reset, and an optional price server that Dispose stops before deleting the folder. Helpers
 * read the current screen through Host, and the Enter methods start the server before launching
 * any activity.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Preferences;
using Android.Views;
using Xunit;

namespace Shutters.Tests
{
    /// <summary>Each test has its own Personal folder and the app's static state as at a fresh start.</summary>
    public abstract class AppTest : IDisposable
    {
        readonly string home = Directory.CreateTempSubdirectory("shutters").FullName;
        PriceServer.Server server;

        protected AppTest()
        {
            // Set in the constructor, before any activity launches, so paths the app derives from
            // HOME fall inside this test's folder.
            Environment.SetEnvironmentVariable("HOME", home);
            // These statics outlive a single test, so they are reset here to their fresh-start
            // values.
            Persistance.userType = UserType.NotLoggedIn;
            Persistance.isAdmin = false;
            DataBase.priceBase = null;
        }

        protected PriceServer.Server StartServer()
        {
            server = new PriceServer.Server();
            server.Start();
            return server;
        }

        /// <summary>
        /// The null check lets Dispose call this when no server was started, and clearing the field
        /// makes a repeated call do nothing.
        /// </summary>
        protected void StopServer() { server?.Dispose(); server = null; }

        protected static T View<T>(int id) where T : View { return Host.Current.FindViewById<T>(id); }

        protected static string Text(int id) { return View<Android.Widget.TextView>(id).Text; }

        protected static string S(int id) => Host.Current.GetString(id);
        protected static double Num(string s) => double.Parse(s, CultureInfo.InvariantCulture);
        protected static double Num(int id) => Num(Text(id));
        /// <summary>
        /// Takes the second-to-last space-separated token, e.g. "Total 12.50 EUR" gives "12.50"; a
        /// text with fewer than two tokens throws.
        /// </summary>
        protected static string Price(string priceText) => priceText.Split(' ')[^2];
        /// <summary>
        /// The 0.011 margin accepts one cent of rounding, e.g. expected 5.00 passes for 4.99 or
        /// 5.01.
        /// </summary>
        protected static void Near(double expected, double actual) => Assert.InRange(actual, expected - 0.011, expected + 0.011);

        protected static bool Shown(int id)
        {
            // A view counts as hidden if it or any ancestor is not Visible.
            for (View v = View<View>(id); v != null; v = v.Parent)
                if (v.Visibility != ViewStates.Visible) return false;
            return true;
        }

        /// <summary>The list rows on the screen, their shown texts joined by " | ".</summary>
        protected static List<string> Rows() =>
            Host.Describe().Split('\n').Select(l => Regex.Match(l, @"^  \d+\) (.*)$")).Where(m => m.Success).Select(m => m.Groups[1].Value).ToList();

        /// <summary>A customer: the launcher, then "enter without password"; the editor opens over the cart.</summary>
        protected void EnterAsCustomer()
        {
            StartServer();
            Host.Launch(typeof(MainActivity));
            Host.Tap(Resource.Id.logNoPass);
        }

        /// <summary>A dealer's cart as the login leaves it, started behind the password check.</summary>
        protected void EnterAsDealer(string login = "123")
        {
            StartServer();
            Host.Launch(typeof(MainActivity));
            // The user type and login are written before OrderListActivity launches, so it starts
            // as a logged-in dealer.
            Persistance.userType = UserType.StandardUser;
            PreferenceManager.GetDefaultSharedPreferences(Host.Current).Edit().PutString("login", login).Apply();
            Host.Launch(typeof(OrderListActivity));
        }

        public void Dispose()
        {
            StopServer();
            // Runs after the server stops; the delete is recursive.
            Directory.Delete(home, true);
        }
    }
}
