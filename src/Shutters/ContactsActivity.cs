/*
 * Shows the contacts screen in portrait, with a toolbar and a side drawer menu. OnCreate has to
 * build things in order: first the content view, so FindViewById can find the drawer and toolbar;
 * then the toolbar becomes the support action bar, before its title and home button are set; last,
 * LeftMenuHandler wires the drawer buttons with contacts marked as the current screen. Pressing
 * Back closes an open drawer instead of leaving the screen.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using HtmlAgilityPack;

namespace Shutters
{
    [Activity(Label = "ContactsActivity", ScreenOrientation = ScreenOrientation.Portrait, HardwareAccelerated = true)]
    public class ContactsActivity : AppCompatActivity
    {
        DrawerLayout drawerLayout;
        ActionBarDrawerToggle drawerToggle;
        LinearLayout leftDrawer;
        
        LeftMenuHandler LeftMenu;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // SetTheme comes after base.OnCreate but before SetContentView, so the layout is
            // inflated with AppTheme2; views inflated earlier would keep the old theme.
            SetTheme(Resource.Style.AppTheme2);
            SetContentView(Resource.Layout.contacts);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.contactsLayout);
            leftDrawer = FindViewById<LinearLayout>(Resource.Id.leftDrawer);


            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            // use ActionBarDrawerToggle to intergrate it with ToolBar
            drawerToggle = new Android.Support.V7.App.ActionBarDrawerToggle(
                this, drawerLayout, toolbar, Resource.String.openDrawer, Resource.String.closeDrawer);             //подключаем кнопку, которая нажимается мышкой

            //set a drawlistener on the drawlayout object to the actionbar drawer toggle func
            drawerLayout.AddDrawerListener(drawerToggle);
            // SyncState matches the toggle icon to the drawer's current open or closed state, and
            // the listener added above keeps it in step afterwards.
            drawerToggle.SyncState();

            SupportActionBar.Title = GetString(Resource.String.contactsText);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);

            // The handler's constructor looks up the drawer buttons in this activity's layout, so
            // it must run after SetContentView.
            LeftMenu = new LeftMenuHandler(this, LeftMenuHandler.LeftDrawerButtons.contacts);
        }
     
        public override void OnBackPressed()
        {
            // Both edges are checked, so a drawer on either side is closed first; only when
            // neither is open does Back finish the activity and return to the screen below.
            if (drawerLayout.IsDrawerOpen((int)GravityFlags.Start) || drawerLayout.IsDrawerOpen((int)GravityFlags.End))
            {
                drawerLayout.CloseDrawers();         //при нажатии на кнопку телефона Назад или жест назад, закроется меню
            }
            else
            {

                Finish();
            }
        }
    }
}
