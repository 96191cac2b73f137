/*
 * Shows a launcher screen that first downloads the price database, then lets the user continue
 * either without logging in or with a numeric login and a password computed from it. GetFB hides
 * the login buttons and waits for DataBase.GetFromFirebase, then runs a trial Shutter calculation.
 * Only after that does it show the buttons and the database dates, so neither login path can run
 * before DataBase.priceBase is loaded. Both paths set the shared Persistance state, start
 * OrderListActivity and finish this activity. Only the login is remembered in shared preferences
 * and refilled on the next start.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Support.V7.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Shutters;
using System;
using System.Threading.Tasks;



namespace Shutters
{

    [Activity(Label = "Pelmetor&Guard", MainLauncher = true, Icon = "@mipmap/icon", ScreenOrientation = ScreenOrientation.Portrait, HardwareAccelerated=true)]
    public class MainActivity : AppCompatActivity
    {
        ISharedPreferences prefs;

        EditText loginEdit;
        EditText passwordEdit;
        LinearLayout topLayout;
        Button logWithPassButton;
        Button logNoPassButton;
        ProgressBar progressBar;
        TextView baseVersion;
        TextView lastSync;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_main);
            loginEdit = FindViewById<EditText>(Resource.Id.loginEdit);
            passwordEdit = FindViewById<EditText>(Resource.Id.passwordEdit);
            logWithPassButton = FindViewById<Button>(Resource.Id.logWithPass);
            logNoPassButton = FindViewById<Button>(Resource.Id.logNoPass);
            topLayout = FindViewById<LinearLayout>(Resource.Id.topLayout);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            baseVersion = FindViewById<TextView>(Resource.Id.baseVersion);
            lastSync = FindViewById<TextView>(Resource.Id.lastSync);

            // Continuing without a login sets only the user type, and Persistance.isAdmin is left
            // as it was.
            logNoPassButton.Click += (object sender, EventArgs e) =>
            {
               
                progressBar.Visibility=ViewStates.Visible;

                Persistance.userType = UserType.NotLoggedIn;
                
                StartActivity(new Intent(this, typeof(OrderListActivity)));
                Finish();
            };

            logWithPassButton.Click += (object sender, EventArgs e) =>
            {
                int login;
                // If the text is not a number, TryParse leaves login at 0, so the admin password
                // is computed, but ifNum still rejects the attempt. The non-short-circuit &
                // evaluates both sides either way.
                bool ifNum = int.TryParse(loginEdit.Text, out login);
                
                string pass = NormalPassword(login).ToString();

                if (passwordEdit.Text == pass & ifNum)
                {
                    if (login == 0)
                    {
                        Persistance.isAdmin = true;


                    }
                    else
                    {
                        Persistance.isAdmin = false;

                    }

                    Persistance.userType = UserType.StandardUser;

                    // This runs only after a successful check, so a wrong login never overwrites
                    // the remembered one.
                    SaveLoginPassword(loginEdit.Text, passwordEdit.Text);

                    progressBar.Visibility = ViewStates.Visible;


                    StartActivity(new Intent(this, typeof(OrderListActivity)));
                    Finish();
                }
                else
                {


                    Toast.MakeText(this, GetString(Resource.String.wrong_login_password), ToastLength.Long).Show();
                }
            };


            // Pressing Done on the password keyboard only hides the keyboard and does not submit
            // the login.
            passwordEdit.EditorAction +=(object sender, TextView.EditorActionEventArgs e)=>
                { if (e.ActionId == ImeAction.Done) HideKeyboard(); };
          

            prefs = PreferenceManager.GetDefaultSharedPreferences(this);
            string login;
            string password;
            // The stored login is refilled and the password box is cleared, because
            // LoadLoginPassword always returns an empty password.
            if (LoadLoginPassword(out login, out password))
            {
              
                loginEdit.Text = login;
                passwordEdit.Text = password;
            }

            // This is started without awaiting, so OnCreate returns while the download runs, and
            // the buttons stay hidden until it ends.
            GetFB();

            

        }
        void HideKeyboard()
        {
            InputMethodManager inputMethodManager = (InputMethodManager)this.GetSystemService(Context.InputMethodService);
            if (Window.CurrentFocus != null)
            {
                inputMethodManager.HideSoftInputFromWindow(Window.CurrentFocus.WindowToken, 0);

            }
            loginEdit.ClearFocus();
            passwordEdit.ClearFocus();
            
            
        }


        

        /// <summary>
        /// Being async void, it returns no exception from the download or the trial calculation to
        /// any caller. When the download fails only a toast is shown, while the progress bar stays
        /// visible and the login buttons stay hidden.
        /// </summary>
        async void GetFB()
        {
            System.Console.WriteLine("BEGIN of get FB");
            progressBar.Visibility = ViewStates.Visible;

            logNoPassButton.Visibility = ViewStates.Invisible;
            logWithPassButton.Visibility = ViewStates.Invisible;
            baseVersion.Visibility = ViewStates.Invisible;
            lastSync.Visibility = ViewStates.Invisible;

            DataBase.activity = this;

            if (await DataBase.GetFromFirebase())
            {
                await DoFirstCall();
                baseVersion.Text = GetString(Resource.String.last_base_update) + " " + DataBase.priceBase.LastUpdate.ToString("dd.MM.yyyy HH:mm");
                baseVersion.Visibility = ViewStates.Visible;
                progressBar.Visibility = ViewStates.Invisible;

                logNoPassButton.Visibility = ViewStates.Visible;
                logWithPassButton.Visibility = ViewStates.Visible;


                // The label is shown only when a lastSync value has been stored in the
                // preferences.
                var lastSyncString= prefs.GetString("lastSync", null);

                if(lastSyncString!=null)
                {
                    lastSync.Text = GetString(Resource.String.last_sync) + " " + lastSyncString;
                    lastSync.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                Toast.MakeText(this, GetString(Resource.String.database_connect_error), ToastLength.Long).Show();
            }
            System.Console.WriteLine("END of get FB");

        }




        /// <summary>
        /// Builds one Shutter from the first entry of each price-base list and logs how long
        /// construction took, then discards the object and always returns true. Every list used
        /// here must have at least one entry, including the first control type's types, or the
        /// indexing throws.
        /// </summary>
        private async Task<bool> DoFirstCall()
        {
            
            PriceBaseClass priceBase = DataBase.priceBase;


            DateTime starttime = DateTime.UtcNow;


            Shutter shutter = new Shutter(
                1000,
                1000,
                1,
                false,
                priceBase.colors[0].title,
                false,
                priceBase.profiles[0].title,
                priceBase.covers[0].title,
                priceBase.tubes[0].title,

                priceBase.controlTypes[0].title,
                priceBase.lockingTypes[0].title,
                priceBase.controlTypes[0].types[0].title,
                priceBase.hangers[0].nameRu,

                false,
                false,
                false,

                priceBase.autoRemoteControls[0].title,
                priceBase.autoControlTypes[0].title);


            DateTime stopTime = DateTime.UtcNow;


            System.TimeSpan ts = stopTime.Subtract(starttime);
            System.Console.WriteLine("TIME ELAPSED: " + ts.TotalMilliseconds);
            return true;
        }
        /// <summary>
        /// Returns true when a login was stored. The password is always set to the empty string,
        /// since SaveLoginPassword never stores one.
        /// </summary>
        bool LoadLoginPassword(out string login, out string password)
        {
            login = prefs.GetString("login", null);
            password = "";

            if (login != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// For a non-zero login, the password is the first four digits after the decimal point of
        /// login / π + π: the fractional part is multiplied by 10000 and floored, giving 0 to 9999.
        /// Since the caller compares against ToString of the result, a value such as 123 must be
        /// typed without leading zeros.
        /// </summary>
        int NormalPassword(double login)
        {
            if(login==0)
            {
                return DataBase.priceBase.adminPassword;
            }
            else
            {
                return (int)Math.Floor(((login) / Math.PI + Math.PI - Math.Floor((login) / Math.PI + Math.PI)) * 10000);

            }
        }

        void SaveLoginPassword(string login, string password)
        {
            var prefEditor = prefs.Edit();
            prefEditor.PutString("login", login);
            prefEditor.Remove("password");          // the password is not kept: it is typed at each login
            prefEditor.Apply();
        }
    }
}
