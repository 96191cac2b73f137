/*
 * Declares an empty event-args type and a drawer toggle that only passes its arguments to
 * ActionBarDrawerToggle, adding no behaviour of its own.
 */
using Android.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;

namespace Shutters
{
    public class ActionBarDrawerEventArgs : System.EventArgs
    {
    }

    public class MyActionBarDrawerToggle : ActionBarDrawerToggle
    {
        public MyActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : base(activity, drawerLayout, toolbar, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
        }
    }
}
