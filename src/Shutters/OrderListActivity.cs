/*
 * Shows a cart of shutter orders as a list with a totals footer, and lets the user add, edit,
 * duplicate, delete or clear entries and email the whole order. Every screen reads the static
 * order list. OrderAdapter renders one row per entry and casts each Product to Shutter. UpdateView
 * rebuilds the adapter and footer after each change and on every resume, and it is also handed to
 * SideDrawer.Init as a callback. Product supplies the shallow copy that duplication relies on.
 */
using System;
using System.Collections.Generic;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Net;
using Android.Content.PM;
using Android.App;

namespace Shutters
{
    /// <summary>
    /// The activity is locked to portrait, so its views are not rebuilt by rotation; only OnCreate
    /// and OnResume set them up.
    /// </summary>
    [Activity(Label = "OrderListActivity", ScreenOrientation = ScreenOrientation.Portrait, HardwareAccelerated = true)]
    public class OrderListActivity : AppCompatActivity
    {
        ListView         orderListView;
        DrawerLayout     drawerLayout;
        /// <summary>
        /// Keeps the hamburger icon in step with the drawer state; its content description is what
        /// the toolbar click handler reads to decide between opening and closing.
        /// </summary>
        MyActionBarDrawerToggle mDrawerToggle;
        /// <summary>
        /// Inflated once in OnCreate and attached below the list rows; it holds the totals and the
        /// send button that UpdateFooter fills.
        /// </summary>
        View             footer;
        Button           sendButton;
        LinearLayout     rightDrawer;
        LinearLayout     leftDrawer;
        /// <summary>
        /// Replaced by a new instance on every UpdateView, so it always wraps the list object that
        /// order points to at that moment.
        /// </summary>
        OrderAdapter     orderAdapter;
        LeftMenuHandler  LeftMenu;

        /// <summary>
        /// Static, so the list outlives this activity instance and can be reached without a
        /// reference to it. OnCreate and ClearCart replace it with a new list rather than emptying
        /// it, so any adapter built earlier still holds the old list until UpdateView runs.
        /// </summary>
        public static List<Product> order;

        /// <summary>
        /// Runs after OnCreate and again each time the user returns from another activity such as
        /// the editor. Refreshing here makes entries added or changed elsewhere appear in the list
        /// and totals.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            SideDrawer.Init(this, UpdateView);
            UpdateView();

            // Closes any drawer left open when the activity was paused.
            drawerLayout.CloseDrawers();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.OrderList);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.Drawer1);
            orderListView = FindViewById<ListView>(Resource.Id.paramsListView);
            rightDrawer   = FindViewById<LinearLayout>(Resource.Id.RightDrawer);
            leftDrawer    = FindViewById<LinearLayout>(Resource.Id.LeftDrawer);

            // Устанавливаем toolbar
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.Title = Resources.GetString(Resource.String.cart);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);

            mDrawerToggle = new MyActionBarDrawerToggle(this, drawerLayout, toolbar, Resource.String.open_left_drawer, Resource.String.close_left_drawer);

            drawerLayout.AddDrawerListener(mDrawerToggle);
            // SyncState must follow AddDrawerListener so the toggle icon matches whether the
            // drawer is currently open.
            mDrawerToggle.SyncState();

            toolbar.NavigationClick += (object sender, Android.Support.V7.Widget.Toolbar.NavigationClickEventArgs e) =>
            {
                // The toggle sets the navigation view's content description to the open or close
                // string for the current state. Comparing it here turns one button into a toggle
                // for the left drawer.
                if (e.View.ContentDescription == Resources.GetString(Resource.String.close_left_drawer))
                    drawerLayout.CloseDrawers();

                if (e.View.ContentDescription == Resources.GetString(Resource.String.open_left_drawer))
                    drawerLayout.OpenDrawer(leftDrawer);                       
            };

            LeftMenu = new LeftMenuHandler(this, LeftMenuHandler.LeftDrawerButtons.cart);
            // Any drag, settle or open of a drawer hides the soft keyboard so it does not cover
            // the drawer content.
            drawerLayout.DrawerStateChanged += (Object e, DrawerLayout.DrawerStateChangedEventArgs s) => { HideKeyboard(); };
        
            // Each creation starts with an empty cart, discarding whatever the static list held
            // before.
            order = new List<Product>();

            footer = LayoutInflater.Inflate(Resource.Layout.ListOrderFooter, null);
            sendButton = footer.FindViewById<Button>(Resource.Id.orderButton);
            sendButton.Click += delegate { SendMail(); };
            // The footer must be added before an adapter is set, which UpdateView does later in
            // OnResume.
            orderListView.AddFooterView(footer);

            RegisterForContextMenu(orderListView);
            // Tapping a row opens the same context menu as a long press, so edit, duplicate and
            // delete are reachable with a single tap.
            orderListView.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e) 
            {                
                if (e.Id != footer.Id)
                    OpenContextMenu(e.View); 
            };

            // Opens the editor right away on top of the empty cart. Returning from it triggers
            // OnResume, which shows whatever was added.
            StartActivity(new Intent(this, typeof(EditorActivity)));
        }

        /// <summary>
        /// Обновление нижней части накладной
        /// </summary>
        void UpdateFooter()
        {
            // Sums quantities and prices over all entries. Each entry is cast to Shutter, so a
            // Product of any other type fails here.
            int amount  = 0;
            double totalPrice = 0;

            foreach (Product cp in order)
            {
                amount += (cp as Shutter).amount;
                totalPrice += (cp as Shutter).Price;
            }

            // The converted price strings are parsed back with the same culture they were
            // formatted in, because the margin is computed from them. For example, a recommended
            // price of "120.5" and a dealer price of "100" give a margin of 20.5.
            var recPrice = double.Parse(SideDrawer.RecomendedPriceConvert(totalPrice ,false), Persistance.ci);
            var delPrice = double.Parse(SideDrawer.DealerPriceConvert(totalPrice ,false), Persistance.ci);
            var margin   = recPrice - delPrice;

            FindViewById<TextView>(Resource.Id.totalAmoutNumber   ).Text = amount.ToString();          

            FindViewById<TextView>(Resource.Id.totalDeliverPrice ).Text = SideDrawer.DealerPriceConvert(totalPrice ,false);
            FindViewById<TextView>(Resource.Id.recomendedPrice   ).Text = SideDrawer.RecomendedPriceConvert(totalPrice ,false);
            // "0.##" keeps at most two decimals and drops trailing zeros, so 20.50 shows as "20.5"
            // and 20 shows as "20".
            FindViewById<TextView>(Resource.Id.totalMarginNumber ).Text = margin.ToString("0.##", Persistance.ci);

            FindViewById<TextView>(Resource.Id.recAmount           ).Text = SideDrawer.currency;
            FindViewById<TextView>(Resource.Id.recAmount2          ).Text = SideDrawer.currency;
            FindViewById<TextView>(Resource.Id.totalMarginCurrency ).Text = SideDrawer.currency;

            // One global switch controls all dealer-price and margin widgets together, matching
            // what OrderAdapter does for each row.
            ViewStates state = SideDrawer.showDealerPriceGlobal ? ViewStates.Visible : ViewStates.Gone;
            
            FindViewById<TextView>(Resource.Id.totalDeliverPrice).Visibility = state;
            FindViewById<TextView>(Resource.Id.totalMarginNumber).Visibility = state;
            FindViewById<TextView>(Resource.Id.recAmount        ).Visibility = state;
            FindViewById<TextView>(Resource.Id.totalMarginCurrency).Visibility = state;
            FindViewById<TextView>(Resource.Id.totalDeliverPriceStatic).Visibility = state;
            FindViewById<TextView>(Resource.Id.totalMarginText         ).Visibility = state;

            // The total quantity is 0 for an empty cart, which hides the send button so an empty
            // order cannot be mailed.
            if (amount != 0) sendButton.Visibility = ViewStates.Visible;
            else             sendButton.Visibility = ViewStates.Gone;

            // Guests see only the recommended price. The dealer price and margin blocks in the
            // footer are hidden for them whatever the dealer-price switch says.
            if(Persistance.userType == UserType.NotLoggedIn)
            {
                footer.FindViewById<LinearLayout>(Resource.Id.footerDealerPriceLayout).Visibility = ViewStates.Gone;
                footer.FindViewById<LinearLayout>(Resource.Id.footerMarginLayout).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The single refresh path. It builds a fresh adapter over the current order list, so it
        /// also works after ClearCart has swapped in a new list, and then recomputes the footer.
        /// </summary>
        void UpdateView()
        {
            orderAdapter = new OrderAdapter(this, order);
            orderListView.Adapter = orderAdapter;
            orderListView.Invalidate();

            UpdateFooter();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflates the shared menu. Its add, clear and authors entries are handled in
            // OnOptionsItemSelected.
            MenuInflater.Inflate(Resource.Menu.menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Toggles the right drawer, closing the left one first so the two are never open
                // together. The inner break leaves the switch right after opening; otherwise the
                // right drawer was already open and is closed.
                case Resource.Id.authorsButton:
                    {       
                        drawerLayout.CloseDrawer(leftDrawer);

                        if (!drawerLayout.IsDrawerOpen(rightDrawer))
                        {
                            drawerLayout.OpenDrawer(rightDrawer);
                            break;
                        }

                        drawerLayout.CloseDrawer(rightDrawer);
                    }
                    break;

                case Resource.Id.addButton:                    
                    StartActivity(new Intent(this, typeof(EditorActivity)));
                    break;

                case Resource.Id.clearCart:
                    ClearCart(this);                   
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Asks for confirmation first. Only Yes replaces order with a new empty list and refreshes
        /// the view; No just dismisses the dialog.
        /// </summary>
        private void ClearCart(Activity context)
        {
            Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(context);
            alert.SetTitle(context.GetString(Resource.String.clear_cart));
            alert.SetMessage(context.GetString(Resource.String.clear_cart_message));

            alert.SetPositiveButton(context.GetString(Resource.String.YES), (senderAlert, args) => 
            {
                order = new List<Product>();
                UpdateView();
            });
            alert.SetNegativeButton(context.GetString(Resource.String.NO), (senderAlert, args) => {});
            
            Dialog dialog = alert.Create();
            dialog.Show();
        }

        /// <summary>
        /// Back first closes whichever drawer is open at either edge. It leaves the activity only
        /// when no drawer is open.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen((int)GravityFlags.Start) || drawerLayout.IsDrawerOpen((int)GravityFlags.End))
            {
                drawerLayout.CloseDrawers();
                return;
            }

            base.OnBackPressed();
        }

        /// <summary>
        /// Only the order list gets a menu. Rows whose adapter id is -1, such as the footer added
        /// through AddFooterView, get no entries, so the footer has no edit, duplicate or delete.
        /// </summary>
        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            if (v.Id == orderListView.Id)
            {
                long id = 0;
                if (menuInfo is AdapterView.AdapterContextMenuInfo info) id = info.Id;
                if (id != -1)
                {
                    menu.Add(Resources.GetString(Resource.String.edit));
                    menu.Add(Resources.GetString(Resource.String.dublicate));
                    menu.Add(Resources.GetString(Resource.String.delete));
                }
            }           
        }

        /// <summary>
        /// Menu items are added with titles only and no ids, so the chosen action is found by
        /// comparing its text with the same string resources. The position matches the index in
        /// order because the list has no header rows; OrderAdapter also uses the position as the
        /// item id.
        /// </summary>
        public override bool OnContextItemSelected(IMenuItem item)
        {
            int pos = (item.MenuInfo as AdapterView.AdapterContextMenuInfo).Position;
            string str = item.ToString();

            if (str == Resources.GetString(Resource.String.edit))
                EditItem(pos);

            if (str == Resources.GetString(Resource.String.delete))
            {
                DeleteItem(pos);
                // Removing an entry shifts the indexes of those after it, so the adapter is
                // rebuilt at once to keep row positions in line with the list.
                UpdateView();
            }

            if (str == Resources.GetString(Resource.String.dublicate))
            {
                DublicateItem(pos);
                UpdateView();
            }

            return true;
        }

        private void DeleteItem(int pos)
        {
            order.RemoveAt(pos);
        }

        private void DublicateItem(int pos)
        {
            // The copy is appended at the end of the cart, not after the original. Clone is a
            // MemberwiseClone, so reference fields such as color or profile stay shared between
            // the original and the copy.
            order.Add(order[pos].Clone() as Product);
        }

        /// <summary>
        /// The editor gets the list index and an edit flag through intent extras. The entry itself
        /// is not passed.
        /// </summary>
        private void EditItem(int pos)
        {
            Intent intent = new Intent(this, typeof(EditorActivity));
            intent.PutExtra("Position", pos);
            intent.PutExtra("EditMode", true);
            StartActivity(intent);
        }

        private void HideKeyboard()
        {
            InputMethodManager imm = (InputMethodManager)GetSystemService(Activity.InputMethodService);
            // The keyboard is hidden only when a view has focus, since its window token is needed
            // for the call.
            if (Window.CurrentFocus != null)
                imm.HideSoftInputFromWindow(Window.CurrentFocus.WindowToken, 0);
        }

        /// <summary>
        /// Builds a plain-text order and hands it to a mail app through a mailto URI. Any exception
        /// on the way, including having no app that handles the intent, ends in an error toast
        /// instead of a crash.
        /// </summary>
        private void SendMail()
        {
            try
            {
                var email = Resources.GetString(Resource.String.email_to);
                string mailTitle;

                // Guests get a fixed customer subject. Logged-in users get the dealer subject
                // followed by the login saved in default preferences, or "DefaultLogin" if none is
                // stored.
                if(Persistance.userType == UserType.NotLoggedIn)
                {
                    mailTitle = Resources.GetString(Resource.String.order_email_customer);
                }
                else
                {
                    var settings = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this);
                    string login = settings.GetString("login", "DefaultLogin");
                    mailTitle = Resources.GetString(Resource.String.email_title) + login;
                }

                string mailMessage = "";
                double totalPrice = 0;
                foreach(Product cp in order)
                {
                    Shutter p = cp as Shutter;

                    mailMessage += Resources.GetString(Resource.String.position) + "\n";
                    mailMessage += Resources.GetString(Resource.String.amount) + ": " + p.amount.ToString() + " " + Resources.GetString(Resource.String.pcs) + "\n";
                    mailMessage += Resources.GetString(Resource.String.width) + ": " + p.width.ToString() + " " + Resources.GetString(Resource.String.mm) + "\n";
                    mailMessage += Resources.GetString(Resource.String.height) + ": " + p.height.ToString() + " " + Resources.GetString(Resource.String.mm) + "\n";
                    mailMessage += Resources.GetString(Resource.String.outsideApperture) + ": " + (p.outsideOfApperture ? Resources.GetString(Resource.String.optional) : Resources.GetString(Resource.String.nonoptional)) + "\n";
                    mailMessage += Resources.GetString(Resource.String.width) + " " + Resources.GetString(Resource.String.fullsize) + ": " + p.WidthTotal.ToString() + " " + Resources.GetString(Resource.String.mm) + "\n";
                    mailMessage += Resources.GetString(Resource.String.height) + " " + Resources.GetString(Resource.String.fullsize) + ": " + p.HeigthTotal.ToString() + " " + Resources.GetString(Resource.String.mm) + "\n";
                    mailMessage += Resources.GetString(Resource.String.color) + ": " + p.color.title + "\n";
                    mailMessage += Resources.GetString(Resource.String.cornerName) + ": " + (p.corner ? Resources.GetString(Resource.String.YES) : Resources.GetString(Resource.String.NO)) + "\n";
                    mailMessage += Resources.GetString(Resource.String.profile) + ": " + p.profile.title + "\n";
                    mailMessage += Resources.GetString(Resource.String.tube) + ": " + p.tube.title + "\n";
                    mailMessage += Resources.GetString(Resource.String.coverage) + ": " + p.cover.title + "\n";
                    mailMessage += Resources.GetString(Resource.String.controlType) + ": " + p.controlType.title + "\n";

                    if (p.controlParameter != null)
                        mailMessage += Resources.GetString(Resource.String.controlParameter) + ": " + p.controlParameter.title + "\n";

                    // Manual control types list a locking type. The automatic control type instead
                    // lists hanger, remote, engine and receiver-dependent options, so exactly one
                    // of these two blocks runs for each entry.
                    if (p.controlType.id != Persistance.autoControlTypeID)
                        mailMessage += Resources.GetString(Resource.String.lockingType) + ": " + p.lockingType.title + "\n";

                    if (p.controlType.id == Persistance.autoControlTypeID)
                    {
                        mailMessage += Resources.GetString(Resource.String.hanger) + ": " + p.hanger.nameRu + "\n";
                        mailMessage += Resources.GetString(Resource.String.remoteControlName) + ": " + p.autoRemoteControl.title + "\n";

                        // Without a receiver, the control type, the rubber hook line and the nhk
                        // flag are written, and reserve is written as NO. With a receiver only
                        // reserve is written, as YES.
                        if (!p.hasReciver)
                            mailMessage += Resources.GetString(Resource.String.controlType) + ": " + p.autoControlType.title + "\n";

                        if (!p.hasReciver && p.nhk && p.hook)
                            mailMessage += Resources.GetString(Resource.String.hookRubber) + ": " + Resources.GetString(Resource.String.YES) + "\n";

                        mailMessage += Resources.GetString(Resource.String.engine) + ": " + p.engine.title + "\n";
                        if (!p.hasReciver)
                        {
                            mailMessage += Resources.GetString(Resource.String.reserv) + ": " + Resources.GetString(Resource.String.NO) + "\n";
                            mailMessage += Resources.GetString(Resource.String.nhk) + ": " + (p.nhk ? Resources.GetString(Resource.String.YES) : Resources.GetString(Resource.String.NO)) + "\n";
                        }
                        else
                        {
                            mailMessage += Resources.GetString(Resource.String.reserv) + ": " + Resources.GetString(Resource.String.YES) + "\n";
                        }
                    }                  

                    totalPrice += p.Price;

                    // Each line price uses the same audience rule as the subject: the recommended
                    // price for guests and the dealer price for logged-in users. The true argument
                    // selects a different format from the on-screen totals.
                    if (Persistance.userType == UserType.NotLoggedIn)
                        mailMessage += Resources.GetString(Resource.String.price) + ": " + 
                                       SideDrawer.RecomendedPriceConvert(p.Price, true) + " " + 
                                       "$\n";
                    else
                        mailMessage += Resources.GetString(Resource.String.priceDealer) + ": " + 
                                       SideDrawer.DealerPriceConvert(p.Price, true) + " " + 
                                       "$\n";
                    mailMessage += "\n";
                }

                if(Persistance.userType == UserType.NotLoggedIn)
                    mailMessage += "\n" + 
                                    Resources.GetString(Resource.String.totalPrice) + ": " + 
                                    SideDrawer.RecomendedPriceConvert(totalPrice, true) + " " + 
                                   "$\n";
                else
                    mailMessage += Resources.GetString(Resource.String.totalPriceDealer) + ": " + 
                                   SideDrawer.DealerPriceConvert(totalPrice, true) + " " + 
                                   "$\n";

                // Address, subject and body are each URI-encoded, so newlines, spaces and
                // non-ASCII text survive inside the mailto query.
                var uri = Android.Net.Uri.Parse("mailto:" + Android.Net.Uri.Encode(email) + "?subject=" + Android.Net.Uri.Encode(mailTitle) + "&body=" + Android.Net.Uri.Encode(mailMessage));
                // ACTION_SENDTO with a mailto URI limits the chooser to email apps.
                var emailIntent = new Intent(Intent.ActionSendto);
                emailIntent.SetData(uri);
                StartActivity(emailIntent);
            }
            catch (Exception)
            {
                Toast.MakeText(this, GetString(Resource.String.order_send_error), ToastLength.Long).Show();
            }
        }
    }

    /// <summary>
    /// Adapter over the shared order list. It keeps the list reference it was given, so a list that
    /// is later replaced is not seen until a new adapter is made.
    /// </summary>
    public class OrderAdapter : BaseAdapter<Product>
    {
        protected List<Product> items;
        protected readonly Activity context;

        public OrderAdapter(Activity context, List<Product> items) 
        {
            this.context = context;
            this.items   = items;
        }

        /// <summary>
        /// The position doubles as the id, so ids run from 0 to Count minus 1 and match indexes in
        /// order.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses a recycled row view when the list offers one, and inflates a new row only
            // when convertView is null.
            View view = convertView;
            if (view == null)
                view = context.LayoutInflater.Inflate(Resource.Layout.ListOrderItem, null);

            Product item = items[position];

            // Row numbers shown to the user start at 1, so position 0 is displayed as "1".
            view.FindViewById<TextView>(Resource.Id.positionNumber        ).Text = (position + 1).ToString();
            view.FindViewById<TextView>(Resource.Id.paramColorName        ).Text = (item as Shutter).color.title;
            view.FindViewById<TextView>(Resource.Id.paramWidthNumber      ).Text = (item as Shutter).width.ToString();
            view.FindViewById<TextView>(Resource.Id.paramHeightNumber     ).Text = (item as Shutter).height.ToString();

            view.FindViewById<TextView>(Resource.Id.paramOutsideApertureName).Text = (item as Shutter).outsideOfApperture ? context.GetString(Resource.String.optional) : context.GetString(Resource.String.nonoptional);
            view.FindViewById<TextView>(Resource.Id.paramControlName      ).Text = (item as Shutter).ControlFullName;
            view.FindViewById<TextView>(Resource.Id.amount                ).Text = (item as Shutter).amount.ToString();
            view.FindViewById<TextView>(Resource.Id.itemDeliverCurrency   ).Text = SideDrawer.currency;
            view.FindViewById<TextView>(Resource.Id.itemRecCurrency       ).Text = SideDrawer.currency;
            view.FindViewById<TextView>(Resource.Id.itemDeliverPriceValue ).Text = SideDrawer.DealerPriceConvert((item as Shutter).Price, false);
            view.FindViewById<TextView>(Resource.Id.itemRecPriceValue     ).Text = SideDrawer.RecomendedPriceConvert((item as Shutter).Price, false);

            // The same global dealer-price switch as the footer hides or shows the dealer columns
            // in every row.
            ViewStates state = SideDrawer.showDealerPriceGlobal ? ViewStates.Visible : ViewStates.Gone;

            view.FindViewById<TextView>(Resource.Id.itemDeliverCurrency     ).Visibility = state;
            view.FindViewById<TextView>(Resource.Id.itemDeliverName         ).Visibility = state;
            view.FindViewById<TextView>(Resource.Id.itemDeliverPriceValue   ).Visibility = state;

            view.FindViewById<TextView>(Resource.Id.paramTubeName).Text = (item as Shutter).TableProfile.title;

            return view;
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override Product this[int position]
        {
            get { return items[position]; }
        }
    }

    /// <summary>
    /// Base type of cart entries; every entry stored in the cart is cast to Shutter wherever it is
    /// read.
    /// </summary>
    public class Product: ICloneable
    {
        public Product() {}

        /// <summary>
        /// MemberwiseClone copies only the fields of the object. Value fields are independent in
        /// the copy, but reference fields still point to the same objects as in the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
