/*
 * Styles and wires the three side-drawer buttons used by the app's screens. The constructor finds
 * the buttons in the given activity, paints them all as unselected, and highlights the one for the
 * current screen. It then attaches click handlers that depend on that screen: cart finishes the
 * current activity to go back to the screen below, contacts opens ContactsActivity, and exit
 * finishes the activity together with those below it. It must be created after the activity's
 * content view is set.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

namespace Shutters
{
    public class LeftMenuHandler
    {
        /// <summary>
        /// Says which screen owns the drawer; exit is never highlighted because the switch below
        /// has no case for it.
        /// </summary>
        public enum LeftDrawerButtons
        {
            cart,
            contacts,
            exit
        }

        private LinearLayout cartBtn;
        private LinearLayout contactsBtn;
        private LinearLayout exitBtn;

        private TextView cartText;
        private TextView contactsText;
        private TextView exitText;

        private AppCompatActivity activity;

        private Color whiteColor;
        private Color selectedColor;
        private Color darkColor;
        public LeftMenuHandler(AppCompatActivity activity,LeftDrawerButtons current)
        {
            this.activity = activity;
            cartBtn = activity.FindViewById<LinearLayout>(Resource.Id.cartBtn);
            cartText = activity.FindViewById<TextView>(Resource.Id.cartBtnText);

            contactsBtn = activity.FindViewById<LinearLayout>(Resource.Id.contactsBtn);
            contactsText = activity.FindViewById<TextView>(Resource.Id.contactsBtnText);

            exitBtn = activity.FindViewById<LinearLayout>(Resource.Id.exitBtn);
            exitText = activity.FindViewById<TextView>(Resource.Id.exitBtnText);


            // whiteColor is read from underLineBlue; it serves as the unselected background and as
            // the text colour of the selected button.
            whiteColor = new Color(ContextCompat.GetColor(activity, Resource.Color.underLineBlue));
            darkColor = new Color(ContextCompat.GetColor(activity, Resource.Color.PrimaryDarkColor));
            selectedColor = new Color(ContextCompat.GetColor(activity, Resource.Color.selectedGray));


            cartBtn.SetBackgroundColor(whiteColor);
            cartText.SetTextColor(darkColor);

            contactsBtn.SetBackgroundColor(whiteColor);
            contactsText.SetTextColor(darkColor);

            exitBtn.SetBackgroundColor(whiteColor);
            exitText.SetTextColor(darkColor);

            // The highlight overrides the colours set just above, so only the current button looks
            // different.
            switch (current)
            {
                case LeftDrawerButtons.cart:
                    cartBtn.SetBackgroundColor(selectedColor);
                    cartText.SetTextColor(whiteColor);                    
                    break;

                case LeftDrawerButtons.contacts:
                    contactsBtn.SetBackgroundColor(selectedColor);
                    contactsText.SetTextColor(whiteColor);                    
                    break;

            }

            cartBtn.Click += delegate {
                // On the cart screen itself, clicking cart does nothing.
                if(current != LeftDrawerButtons.cart)
                {
                    activity.Finish();
                }
                
            };

            contactsBtn.Click += delegate {
                // On the contacts screen, clicking contacts does nothing, so pressing it again
                // does not stack another copy of that screen.
                if (current != LeftDrawerButtons.contacts)
                {
                    Intent contactsIntent = new Intent(activity, typeof(ContactsActivity));
                    activity.StartActivity(contactsIntent);                    
                }
            };

            exitBtn.Click += delegate {
                activity.FinishAffinity();
            };
        }

        public void LaunchPrevious(LeftMenuHandler.LeftDrawerButtons prev)
        {
           
        }
    }
}
