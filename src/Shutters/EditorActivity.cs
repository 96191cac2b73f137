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
        public static Shutter shutter;      //ставня, которая сейчас на экране

        EditText widthEdit, heightEdit, amountEdit;
        CheckBox outsideCB, cornerCB, recieverCB, nhkCB, hookCB;
        Spinner colorSpinner, controlSpinner, lockSpinner, hangerSpinner, remoteSpinner, autoTypeSpinner;
        ClickableSpinner profileSpinner, coverSpinner, tubeSpinner, paramSpinner;
        TextView dealerPriceText, priceText, detailsText;
        Button addToCartButton;
        LinearLayout autoLayout, lockLayout, adminLayout;
        Dictionary<Spinner, List<string>> lists = new Dictionary<Spinner, List<string>>();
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

            foreach (var e in new[] { widthEdit, heightEdit, amountEdit })
                e.TextChanged += (s, a) => Rebuild();
            foreach (var c in new[] { outsideCB, cornerCB, recieverCB, nhkCB, hookCB })
                c.CheckedChange += (s, a) => Rebuild();
            foreach (var sp in new Spinner[] { colorSpinner, controlSpinner, lockSpinner, hangerSpinner, remoteSpinner, autoTypeSpinner, profileSpinner, coverSpinner, tubeSpinner, paramSpinner })
                sp.ItemSelected += (s, a) => Rebuild();
            foreach (var sp in new[] { profileSpinner, coverSpinner, tubeSpinner, paramSpinner })
                sp.refresh = Rebuild;      //до любой установки UserInput

            bool editMode = Intent.GetBooleanExtra("EditMode", false);
            int position = Intent.GetIntExtra("Position", 0);
            addToCartButton.Click += (s, e) =>
            {
                if (shutter == null) return;
                if (editMode) OrderListActivity.order[position] = shutter;
                else OrderListActivity.order.Add(shutter);
                Finish();
            };
            FindViewById<Button>(Resource.Id.elementsButton).Click += (s, e) => StartActivity(new Intent(this, typeof(ElementsListActivity)));

            // новая позиция: 1000 x 1000, 1 шт., первые значения списков; правка: из сохраненной ставни
            Fill(hangerSpinner, DataBase.priceBase.hangers.ConvertAll(x => x.nameRu), null);
            Shutter old = editMode ? OrderListActivity.order[position] as Shutter : null;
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
                Show(old);
                profileSpinner.UserInput = old.userSelectedProfile;
                coverSpinner.UserInput = old.userSelectedCover;
                tubeSpinner.UserInput = old.userSelectedTube;
                paramSpinner.UserInput = old.userSelectedParameters;
            }
            busy = false;
            Rebuild();
        }

        // собирает новую ставню из полей ввода
        void Rebuild()
        {
            if (busy) return;
            busy = true;
            Shutter result = null;
            try
            {
                if (!int.TryParse(widthEdit.Text, out int w) || !int.TryParse(heightEdit.Text, out int h) || w < 1 || h < 1)
                    throw new Exception(GetString(Resource.String.wrongSize));
                int.TryParse(amountEdit.Text, out int a);
                var hangers = DataBase.priceBase.hangers;
                int hp = hangerSpinner.SelectedItemPosition;
                var n = new Shutter(w, h, a, outsideCB.Checked, Sel(colorSpinner), cornerCB.Checked,
                    Sel(profileSpinner), Sel(coverSpinner), Sel(tubeSpinner), Sel(controlSpinner), Sel(lockSpinner), Sel(paramSpinner),
                    hp >= 0 && hp < hangers.Count ? hangers[hp].title : "",
                    recieverCB.Checked, nhkCB.Checked, hookCB.Checked, Sel(remoteSpinner), Sel(autoTypeSpinner));
                n.userSelectedProfile = profileSpinner.UserInput;
                n.userSelectedCover = coverSpinner.UserInput;
                n.userSelectedTube = tubeSpinner.UserInput;
                n.userSelectedParameters = paramSpinner.UserInput;
                Show(n);
                string cur = " " + SideDrawer.currency;
                dealerPriceText.Text = GetString(Resource.String.priceDealer) + ": " + SideDrawer.DealerPriceConvert(n.Price) + cur;
                priceText.Text = GetString(Resource.String.price) + ": " + SideDrawer.RecomendedPriceConvert(n.Price) + cur;
                result = n;
            }
            catch (Exception ex)
            {
                priceText.Text = ex.Message;
            }
            shutter = result;
            var ok = result != null ? ViewStates.Visible : ViewStates.Gone;
            addToCartButton.Visibility = ok;
            dealerPriceText.Visibility = SideDrawer.showDealerPriceGlobal ? ok : ViewStates.Gone;
            adminLayout.Visibility = Persistance.isAdmin ? ok : ViewStates.Gone;
            busy = false;
        }

        // показывает в списках значения, на которых остановилась ставня
        void Show(Shutter s)
        {
            var pb = DataBase.priceBase;
            bool auto = s.controlType.id == Persistance.autoControlTypeID;
            Fill(colorSpinner, pb.colors.ConvertAll(x => x.title), s.color.title);
            Fill(profileSpinner, s.MatchingProfilesNames, s.profile.title);
            Fill(coverSpinner, s.MatchingCoversNames, s.cover.title);
            Fill(tubeSpinner, s.MatchingTubesNames, s.tube.title);
            Fill(controlSpinner, s.MatchingControlNames, s.controlType.title);
            Fill(paramSpinner, s.MatchingControlParametersNames, s.controlParameter?.title);
            Fill(lockSpinner, s.MatchingLockNames, s.lockingType.title);
            Fill(remoteSpinner, pb.autoRemoteControls.ConvertAll(x => x.title), s.autoRemoteControl.title);
            Fill(autoTypeSpinner, pb.autoControlTypes.ConvertAll(x => x.title), s.autoControlType.title);
            if (auto) Fill(hangerSpinner, pb.hangers.ConvertAll(x => x.nameRu), s.hanger.nameRu);   //без автоматики подвес задает ставня
            autoLayout.Visibility = auto ? ViewStates.Visible : ViewStates.Gone;
            lockLayout.Visibility = auto ? ViewStates.Gone : ViewStates.Visible;
            detailsText.Text = string.Join("\n", s.shutterDetails);
        }

        void Fill(Spinner sp, List<string> list, string value)
        {
            if (!lists.TryGetValue(sp, out var old) || !Persistance.StringListEqual(old, list))
            {
                var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, list);
                adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                sp.Adapter = adapter;
                lists[sp] = list;
            }
            if (list.Count > 0) sp.SetSelection(Math.Max(0, list.IndexOf(value)));
        }

        // выбранное название; "" для нетронутого ClickableSpinner (ставня подберет первое подходящее)
        string Sel(Spinner sp)
        {
            int p = sp.SelectedItemPosition;
            return !lists.TryGetValue(sp, out var l) || (sp as ClickableSpinner)?.UserInput == false || p < 0 || p >= l.Count ? "" : l[p];
        }
    }
}
