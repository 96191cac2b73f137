/*
 * Edits one shutter order position. OnCreate finds the views, hooks every field, checkbox and
 * spinner to Rebuild, and fills the controls with defaults or with the saved shutter while busy
 * keeps those changes from building anything. Rebuild makes a fresh Shutter from the inputs and
 * shows its prices. Show then writes the choices that shutter settled on back into the spinners
 * through Fill. Fill swaps a spinner's adapter only when its option list has changed. The last
 * good shutter sits in the static shutter field, and the add button stores it into
 * OrderListActivity.order.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

namespace Shutters
{
    [Activity(Label = "EditorActivity", ScreenOrientation = ScreenOrientation.Portrait, HardwareAccelerated = true)]
    public class EditorActivity : AppCompatActivity
    {
        /// <summary>
        /// Rebuild sets this to a new Shutter after every successful build and to null after a
        /// failure. It is static, so its value stays after this screen closes.
        /// </summary>
        public static Shutter shutter;      //ставня, которая сейчас на экране

        EditText widthEdit, heightEdit, amountEdit;
        CheckBox outsideCB, cornerCB, recieverCB, nhkCB, hookCB;
        Spinner colorSpinner, controlSpinner, lockSpinner, hangerSpinner, remoteSpinner, autoTypeSpinner;
        /// <summary>
        /// For these four spinners, Selected returns "" until UserInput is true, and each built
        /// shutter copies their UserInput flags.
        /// </summary>
        ClickableSpinner profileSpinner, coverSpinner, tubeSpinner, paramSpinner;
        TextView dealerPriceText, priceText, detailsText;
        Button addToCartButton;
        LinearLayout autoLayout, lockLayout, adminLayout;
        /// <summary>
        /// Holds the option list each spinner's adapter currently shows. Fill compares against it
        /// so an unchanged adapter is not replaced, and Selected uses it to turn a selected
        /// position back into its title.
        /// </summary>
        Dictionary<Spinner, List<string>> lists = new Dictionary<Spinner, List<string>>();
        /// <summary>
        /// Starts true so that the text, check and selection changes OnCreate makes while filling
        /// the controls do not trigger a build.
        /// </summary>
        bool busy = true;       //защита от повторного входа в Rebuild

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Editor);
            widthEdit = FindViewById<EditText>(Resource.Id.widthEdit);
            heightEdit = FindViewById<EditText>(Resource.Id.heightEdit);
            amountEdit = FindViewById<EditText>(Resource.Id.amountEdit);
            outsideCB = FindViewById<CheckBox>(Resource.Id.outsideCB);
            cornerCB = FindViewById<CheckBox>(Resource.Id.cornerCB);
            recieverCB = FindViewById<CheckBox>(Resource.Id.recieverCB);
            nhkCB = FindViewById<CheckBox>(Resource.Id.nhkCB);
            hookCB = FindViewById<CheckBox>(Resource.Id.hookCB);
            colorSpinner = FindViewById<Spinner>(Resource.Id.colorSpinner);
            controlSpinner = FindViewById<Spinner>(Resource.Id.controlSpinner);
            lockSpinner = FindViewById<Spinner>(Resource.Id.lockSpinner);
            hangerSpinner = FindViewById<Spinner>(Resource.Id.hangerSpinner);
            remoteSpinner = FindViewById<Spinner>(Resource.Id.remoteSpinner);
            autoTypeSpinner = FindViewById<Spinner>(Resource.Id.autoTypeSpinner);
            profileSpinner = FindViewById<ClickableSpinner>(Resource.Id.profileSpinner);
            coverSpinner = FindViewById<ClickableSpinner>(Resource.Id.coverSpinner);
            tubeSpinner = FindViewById<ClickableSpinner>(Resource.Id.tubeSpinner);
            paramSpinner = FindViewById<ClickableSpinner>(Resource.Id.paramSpinner);
            dealerPriceText = FindViewById<TextView>(Resource.Id.dealerPriceText);
            priceText = FindViewById<TextView>(Resource.Id.priceText);
            detailsText = FindViewById<TextView>(Resource.Id.detailsText);
            addToCartButton = FindViewById<Button>(Resource.Id.addToCartButton);
            autoLayout = FindViewById<LinearLayout>(Resource.Id.autoLayout);
            lockLayout = FindViewById<LinearLayout>(Resource.Id.lockLayout);
            adminLayout = FindViewById<LinearLayout>(Resource.Id.adminLayout);

            foreach (var edit in new[] { widthEdit, heightEdit, amountEdit })
                edit.TextChanged += (s, a) => Rebuild();
            foreach (var check in new[] { outsideCB, cornerCB, recieverCB, nhkCB, hookCB })
                check.CheckedChange += (s, a) => Rebuild();
            foreach (var spinner in new Spinner[] { colorSpinner, controlSpinner, lockSpinner, hangerSpinner, remoteSpinner, autoTypeSpinner, profileSpinner, coverSpinner, tubeSpinner, paramSpinner })
                spinner.ItemSelected += (s, a) => Rebuild();
            // A refresh call made while OnCreate sets UserInput below returns at once, because
            // busy is still true at that point.
            foreach (var spinner in new[] { profileSpinner, coverSpinner, tubeSpinner, paramSpinner })
                spinner.refresh = Rebuild;      //до любой установки UserInput

            // Without these extras the screen adds a new position. With EditMode but no Position
            // it edits index 0.
            bool editMode = Intent.GetBooleanExtra("EditMode", false);
            int position = Intent.GetIntExtra("Position", 0);
            addToCartButton.Click += (s, e) =>
            {
                // Null after a failed build, and the button is hidden then.
                if (shutter == null) return;
                // The built object itself is stored. Later Rebuilds assign new objects to shutter,
                // so they do not change the stored one.
                if (editMode) OrderListActivity.order[position] = shutter;
                else OrderListActivity.order.Add(shutter);
                Finish();
            };
            FindViewById<Button>(Resource.Id.elementsButton).Click += (s, e) => StartActivity(new Intent(this, typeof(ElementsListActivity)));

            // новая позиция: 1000 x 1000, 1 шт., первые значения списков; правка: из сохраненной ставни
            Fill(hangerSpinner, DataBase.priceBase.hangers.ConvertAll(x => x.nameRu), null);
            // If the entry at that position is not a Shutter, old is null and the screen starts
            // from defaults. The button still writes to that position.
            Shutter old = editMode ? OrderListActivity.order[position] as Shutter : null;
            // Without a saved shutter the ?. chain gives null, so ?? supplies the default text.
            widthEdit.Text = old?.width.ToString() ?? "1000";
            heightEdit.Text = old?.height.ToString() ?? "1000";
            amountEdit.Text = old?.amount.ToString() ?? "1";
            if (old != null)
            {
                outsideCB.Checked = old.outsideOfApperture;
                cornerCB.Checked = old.corner;
                recieverCB.Checked = old.hasReciver;
                nhkCB.Checked = old.nhk;
                hookCB.Checked = old.hook;
                // Show selects the saved titles first, and only then are the UserInput flags
                // restored, so those flags come back exactly as they were saved.
                Show(old);
                profileSpinner.UserInput = old.userSelectedProfile;
                coverSpinner.UserInput = old.userSelectedCover;
                tubeSpinner.UserInput = old.userSelectedTube;
                paramSpinner.UserInput = old.userSelectedParameters;
            }
            // The controls are now filled, so one explicit build sets the price, the shutter field
            // and the button visibility.
            busy = false;
            Rebuild();
        }

        // собирает новую ставню из полей ввода
        void Rebuild()
        {
            // Show, called further down, changes spinner selections and adapters. Without this
            // check, their events would start a nested Rebuild.
            if (busy) return;
            busy = true;
            Shutter result = null;
            try
            {
                // An empty, non-numeric, zero or negative width or height throws here, and the
                // catch shows the message in priceText. For example, a width of "0" hides the add
                // button.
                if (!int.TryParse(widthEdit.Text, out int width) || !int.TryParse(heightEdit.Text, out int height) || width < 1 || height < 1)
                    throw new Exception(GetString(Resource.String.wrongSize));
                // The result is ignored, so an empty or non-numeric amount becomes 0.
                int.TryParse(amountEdit.Text, out int amount);
                var hangers = DataBase.priceBase.hangers;
                int hangerPosition = hangerSpinner.SelectedItemPosition;
                // Untouched ClickableSpinners pass "". A hanger position outside the list, such as
                // -1 when nothing is selected, also passes "".
                var built = new Shutter(width, height, amount, outsideCB.Checked, Selected(colorSpinner), cornerCB.Checked,
                    Selected(profileSpinner), Selected(coverSpinner), Selected(tubeSpinner), Selected(controlSpinner), Selected(lockSpinner), Selected(paramSpinner),
                    hangerPosition >= 0 && hangerPosition < hangers.Count ? hangers[hangerPosition].title : "",
                    recieverCB.Checked, nhkCB.Checked, hookCB.Checked, Selected(remoteSpinner), Selected(autoTypeSpinner));
                // These flags travel with the shutter, so reopening it in edit mode restores which
                // spinners the user had chosen.
                built.userSelectedProfile = profileSpinner.UserInput;
                built.userSelectedCover = coverSpinner.UserInput;
                built.userSelectedTube = tubeSpinner.UserInput;
                built.userSelectedParameters = paramSpinner.UserInput;
                // Puts the shutter's own choices back into the spinners, which replaces a
                // spinner's list whenever its matching names have changed.
                Show(built);
                string currency = " " + SideDrawer.currency;
                // Both texts convert the same built.Price, one through SideDrawer's dealer
                // conversion and one through its recommended conversion.
                dealerPriceText.Text = GetString(Resource.String.priceDealer) + ": " + SideDrawer.DealerPriceConvert(built.Price) + currency;
                priceText.Text = GetString(Resource.String.price) + ": " + SideDrawer.RecomendedPriceConvert(built.Price) + currency;
                result = built;
            }
            catch (Exception ex)
            {
                // Every failure ends up here, whether from the size check or from building or
                // pricing the shutter. Its message replaces the price, and shutter becomes null
                // below.
                priceText.Text = ex.Message;
            }
            shutter = result;
            // The add button, dealer price and admin panel appear only when there is a price. The
            // dealer price also needs showDealerPriceGlobal, and the admin panel needs
            // Persistance.isAdmin.
            var priced = result != null ? ViewStates.Visible : ViewStates.Gone;
            addToCartButton.Visibility = priced;
            dealerPriceText.Visibility = SideDrawer.showDealerPriceGlobal ? priced : ViewStates.Gone;
            adminLayout.Visibility = Persistance.isAdmin ? priced : ViewStates.Gone;
            busy = false;
        }

        // показывает в списках значения, на которых остановилась ставня
        void Show(Shutter shown)
        {
            var priceBase = DataBase.priceBase;
            // Automatic control means the control type id equals Persistance.autoControlTypeID.
            // That decides which layout is shown and whether the hanger list is refilled.
            bool auto = shown.controlType.id == Persistance.autoControlTypeID;
            Fill(colorSpinner, priceBase.colors.ConvertAll(x => x.title), shown.color.title);
            Fill(profileSpinner, shown.MatchingProfilesNames, shown.profile.title);
            Fill(coverSpinner, shown.MatchingCoversNames, shown.cover.title);
            Fill(tubeSpinner, shown.MatchingTubesNames, shown.tube.title);
            Fill(controlSpinner, shown.MatchingControlNames, shown.controlType.title);
            // A shutter with no control parameter passes null here, which selects the first item.
            Fill(paramSpinner, shown.MatchingControlParametersNames, shown.controlParameter?.title);
            Fill(lockSpinner, shown.MatchingLockNames, shown.lockingType.title);
            Fill(remoteSpinner, priceBase.autoRemoteControls.ConvertAll(x => x.title), shown.autoRemoteControl.title);
            Fill(autoTypeSpinner, priceBase.autoControlTypes.ConvertAll(x => x.title), shown.autoControlType.title);
            if (auto) Fill(hangerSpinner, priceBase.hangers.ConvertAll(x => x.nameRu), shown.hanger.nameRu);   //без автоматики подвес задает ставня
            autoLayout.Visibility = auto ? ViewStates.Visible : ViewStates.Gone;
            lockLayout.Visibility = auto ? ViewStates.Gone : ViewStates.Visible;
            detailsText.Text = string.Join("\n", shown.shutterDetails);
        }

        /// <summary>
        /// Shows list in the spinner and selects value. The adapter is rebuilt only when list
        /// differs from the one recorded in lists. The selection becomes value's index, or 0 when
        /// value is absent or null: list ["A","B"] with value "C" selects "A". An empty list leaves
        /// the selection unchanged.
        /// </summary>
        void Fill(Spinner spinner, List<string> list, string value)
        {
            if (!lists.TryGetValue(spinner, out var shownList) || !Persistance.StringListEqual(shownList, list))
            {
                var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, list);
                adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spinner.Adapter = adapter;
                lists[spinner] = list;
            }
            if (list.Count > 0) spinner.SetSelection(Math.Max(0, list.IndexOf(value)));
        }

        // выбранное название; "" для нетронутого ClickableSpinner (ставня подберет первое подходящее)
        string Selected(Spinner spinner)
        {
            int position = spinner.SelectedItemPosition;
            // For a plain Spinner the ?. gives null, and null == false is false, so an unset
            // UserInput can blank only a ClickableSpinner. A spinner that was never filled, or a
            // position out of range, also gives "".
            return !lists.TryGetValue(spinner, out var list) || (spinner as ClickableSpinner)?.UserInput == false || position < 0 || position >= list.Count ? "" : list[position];
        }
    }
}
