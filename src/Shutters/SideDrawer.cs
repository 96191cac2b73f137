/*
 * Runs the settings drawer: the currency choice, whether dealer prices are shown, and the dealer
 * markup percent. Init reads each setting from the default shared preferences into the drawer
 * controls and into static fields. It then attaches handlers that save changes and call the
 * refresh callback so the host screen redraws. The converters at the end use those fields to turn
 * a base price into the chosen currency and add the markup. DataBase.priceBase must be loaded
 * before Init, because Init reads its default markup and USD rate.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace Shutters
{
    public static class SideDrawer
    {
        public delegate void Refresh();

        static ISharedPreferences prefs;

        /// <summary>
        /// This is a percent, not a fraction: 15 means adding 15%.
        /// </summary>
        public static float dealerExtra = 0;
        static Refresh refresh;
        static Activity activity;
        public static bool showDealerPriceGlobal;
        public static string currency;


        public static void Init(Activity activity, Refresh refresh)
        {
            activity.FindViewById<TextView>(Resource.Id.RecommendedPrice).Text = activity.GetString(Resource.String.PriceDescription) + " " + DataBase.priceBase.defaultDealerExtra.ToString() + "%";
            // The controls are filled before the handlers are attached, so loading them saves
            // nothing and does not call refresh.
            GetExchangeRate(activity);
            GetCurrentCurrency(activity);
            GetDealerPriceStatus(activity);
            GetDealerExtraPercent(activity);
            SetHandlers(activity);
            // DealerPriceInCurrency uses this activity later to compare currency names, so the
            // converters need Init to have run.
            SideDrawer.refresh = refresh;
            SideDrawer.activity = activity;
        }


        public static void SetHandlers(Activity activity)
        {
            RadioGroup CurrencyGroup = activity.FindViewById<RadioGroup>(Resource.Id.CurrencyRG);
            CurrencyGroup.CheckedChange += (sender, e) =>
            {
                SetCurrentCurrency(activity);
                refresh();

            };
            CheckBox DealerPriceCB = activity.FindViewById<CheckBox>(Resource.Id.DealerPriceCB);
            DealerPriceCB.CheckedChange += (sender, e) =>
            {
                SetDealerPriceStatus(activity);
                refresh();
            };

            EditText dealerExtraPercentET = activity.FindViewById<EditText>(Resource.Id.DealerExtraPercentET);
            // This saves on every keystroke. Text that does not parse, such as an empty field,
            // leaves dealerExtra and the stored value unchanged, but refresh still runs.
            dealerExtraPercentET.TextChanged += (sender, e) =>
            {
                SetDealerExtraPercent(activity);
                refresh();
            };

            // The Done key on the keyboard removes focus from the field and hides the soft
            // keyboard.
            dealerExtraPercentET.EditorAction += (sender, e) =>
            {
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                {
                    dealerExtraPercentET.ClearFocus();
                    var inputMethodManager = (Android.Views.InputMethods.InputMethodManager)activity.GetSystemService(Android.Content.Context.InputMethodService);
                    if (activity.Window.CurrentFocus != null)
                        inputMethodManager.HideSoftInputFromWindow(activity.Window.CurrentFocus.WindowToken, 0);
                }


            };
        }

        public static void GetDealerExtraPercent(Activity activity)
        {
            prefs = PreferenceManager.GetDefaultSharedPreferences(activity);
            // The value is stored as text written with ci; when the key is missing, the price
            // base's default markup is used.
            string val = prefs.GetString("dealerExtraPercent", null);
            
            if (val == null)
                val = DataBase.priceBase.defaultDealerExtra.ToString(Persistance.ci);

            // If the text does not parse, TryParse sets dealerExtra to 0.
            float.TryParse(val, NumberStyles.Float, Persistance.ci, out dealerExtra);

            EditText dealerExtraPercentET = activity.FindViewById<EditText>(Resource.Id.DealerExtraPercentET);
            dealerExtraPercentET.Text = val;
        }
        public static void SetDealerExtraPercent(Activity activity)
        {

            prefs = PreferenceManager.GetDefaultSharedPreferences(activity);

            EditText dealerExtraPercentET = activity.FindViewById<EditText>(Resource.Id.DealerExtraPercentET);

            bool parsed = float.TryParse(dealerExtraPercentET.Text, NumberStyles.Float, Persistance.ci, out float percent);
            

            ISharedPreferencesEditor editor = prefs.Edit();
            if (parsed)
            {
                editor.PutString("dealerExtraPercent",percent.ToString(Persistance.ci));
                dealerExtra = percent;
            }
            editor.Apply();
        }

        public static void GetDealerPriceStatus(Activity activity)
        {
            prefs = PreferenceManager.GetDefaultSharedPreferences(activity);
            string val = prefs.GetString("showDealerPrice", null);
            
            // When nothing is stored, dealer prices are shown by default.
            if(val == null)
                val = "true";

            bool showDealerPrice = val == "true";
            showDealerPriceGlobal = showDealerPrice;

            CheckBox DealerPriceCB = activity.FindViewById<CheckBox>(Resource.Id.DealerPriceCB);
            DealerPriceCB.Checked = showDealerPrice;

            // Users who are not logged in never see dealer prices: the checkbox and LL2 are hidden
            // and the global flag is forced to false, whatever is stored.
            if (Persistance.userType == UserType.NotLoggedIn)
            {
                activity.FindViewById<CheckBox>(Resource.Id.DealerPriceCB).Visibility = ViewStates.Gone;
                activity.FindViewById<LinearLayout>(Resource.Id.LL2).Visibility = ViewStates.Gone;
                showDealerPriceGlobal = false;
            }
        }
        public static void SetDealerPriceStatus(Activity activity)
        {
            string dealerPriceStatus = "";
            prefs = PreferenceManager.GetDefaultSharedPreferences(activity);

            bool showDealerPrice;
            if (activity.FindViewById<CheckBox>(Resource.Id.DealerPriceCB).Checked)
            {
                dealerPriceStatus = "true";
                showDealerPrice = true;
            }
            else
            {
                dealerPriceStatus = "false";
                showDealerPrice = false;
            }
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutString("showDealerPrice", dealerPriceStatus);
            editor.Apply();
            showDealerPriceGlobal = showDealerPrice;
        }

        public static void GetExchangeRate(Activity activity)
        {
            // Shows the rate stored on priceBase, which is 0 if no rate was ever fetched.
            activity.FindViewById<TextView>(Resource.Id.ExchangeRateTV).Text = DataBase.priceBase.currencyRateUsd.ToString(Persistance.ci);
        }

        public static void GetCurrentCurrency(Activity activity)
        {
            prefs = PreferenceManager.GetDefaultSharedPreferences(activity);
            string val = prefs.GetString("currency", null);
            
            // A missing key and any unknown stored value both select USD.
            if (val != null)
                switch (val)
                {
                    case "USD":
                        activity.FindViewById<RadioButton>(Resource.Id.USD_RB).Checked = true;
                        currency = activity.GetString(Resource.String.CurrencyDollar);
                        break;

                    case "UAH":
                        activity.FindViewById<RadioButton>(Resource.Id.UAH_RB).Checked = true;
                        currency = activity.GetString(Resource.String.CurrencyHryvnya);
                        break;
                    default:
                        activity.FindViewById<RadioButton>(Resource.Id.USD_RB).Checked = true;
                        currency = activity.GetString(Resource.String.CurrencyDollar);
                        break;

                }
            else
            {
                activity.FindViewById<RadioButton>(Resource.Id.USD_RB).Checked = true;
                currency = activity.GetString(Resource.String.CurrencyDollar);
            }
        }

        /// <summary>
        /// If neither button is checked, val stays empty and is saved, and GetCurrentCurrency later
        /// maps it to USD.
        /// </summary>
        public static void SetCurrentCurrency(Activity activity)
        {
            string val = "";
            prefs = PreferenceManager.GetDefaultSharedPreferences(activity);
            if ((activity.FindViewById<RadioButton>(Resource.Id.USD_RB)).Checked)
            {
                val = "USD";
                currency = activity.GetString(Resource.String.CurrencyDollar);
            }
            if ((activity.FindViewById<RadioButton>(Resource.Id.UAH_RB)).Checked)
            {
                val = "UAH";
                currency = activity.GetString(Resource.String.CurrencyHryvnya);
            }
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutString("currency", val);
            editor.Apply();
        }

        public static void SaveLoginPassword(string login, string password)
        {
            // prefs must already have been set by one of the getters or setters above.
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutString("login", login);
            editor.Remove("password");              // the password is not kept: it is typed at each login
            editor.Apply();
        }
        /// <summary>
        /// Returns true when a login is saved; the password always comes back empty.
        /// </summary>
        public static bool LoadLoginPassword(out string login, out string password)
        {
            login = prefs.GetString("login", null);
            password = "";
            if (login != null)
                return true;
            return false;
        }

        /// <summary>
        /// The price is multiplied by the USD rate only when hryvnya is selected and
        /// supressCurrency is false; otherwise the rate is 1. For example, price 100 at rate 40
        /// gives 4000.
        /// </summary>
        static double DealerPriceInCurrency(double price, bool supressCurrency=false)
        {
            float rate = 1;
            if(!supressCurrency && currency == activity.GetString(Resource.String.CurrencyHryvnya))
            {
                rate = DataBase.priceBase.currencyRateUsd;
            }
            return price * rate;
        }

        /// <summary>
        /// Always two decimals: 12.5 becomes "12.50".
        /// </summary>
        public static string DealerPriceConvert(double price, bool supressCurrency=false)
        {
            double priceConvert = DealerPriceInCurrency(price, supressCurrency);
            return priceConvert.ToString("0.00", Persistance.ci);
        }
       
        /// <summary>
        /// Adds dealerExtra percent, then drops trailing zero decimals: 100 with a 15% markup gives
        /// "115", and 10.123 with 0% gives "10.12".
        /// </summary>
        public static string RecomendedPriceConvert(double price, bool supressCurrency=false)
        {
            double priceConvert = DealerPriceInCurrency(price,supressCurrency);
            return (priceConvert + priceConvert * dealerExtra / 100).ToString("0.##", Persistance.ci);
        }
    }
}
