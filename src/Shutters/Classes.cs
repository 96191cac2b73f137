/*
 * Prices one roller-shutter order line from the shared price base and adds a spinner that changes
 * colour once the user touches it. The Shutter constructor resolves each requested option by title
 * in DataBase.priceBase, falling back to the first entry. It then checks the options in order:
 * profile, cover, tube, control type and sub-type, lock, hanger and, for automatic control, an
 * engine. After that it gathers priced elements, evaluates their formulas and fills shutterDetails
 * with readable lines. The matching checks and the price calculation all share the static
 * MathSolver.parameters dictionary. Each one replaces that dictionary before evaluating its
 * conditions.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using HtmlAgilityPack;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
namespace Shutters
{
    public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);
    public enum UserType { NotLoggedIn, StandardUser }

    /// <summary>
    /// Spinner that starts with the dark background and switches to the light one, notifying
    /// refresh, on the first touch release.
    /// </summary>
    public class ClickableSpinner : Android.Widget.Spinner
    {
        public delegate void Refresh();
        /// <summary>
        /// Callback run on every assignment to UserInput, true or false. It must be set before
        /// UserInput is assigned, because Invoke is called on it directly.
        /// </summary>
        public Refresh refresh;

        private bool userInput;

        /// <summary>
        /// Setting this property always swaps the background resource and always calls refresh,
        /// even when the value does not change.
        /// </summary>
        public bool UserInput 
        {
            get
            {
                return userInput;
            }
            set
            {
                userInput = value;
                if (value)
                {
                    this.SetBackgroundResource(Resource.Drawable.WhiteYellow);
                    this.refresh.Invoke();
                }
                else
                {
                    this.SetBackgroundResource(Resource.Drawable.DarkYellow);
                    this.refresh.Invoke();
                }
            }
        }

        /// <summary>
        /// Both constructors give the same initial dark background, so a spinner inflated from
        /// layout XML looks the same as one made in code.
        /// </summary>
        public ClickableSpinner(Context context) : base(context)
        {
            this.SetBackgroundResource(Resource.Drawable.DarkYellow);
        }

        public ClickableSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.SetBackgroundResource(Resource.Drawable.DarkYellow);
        }

        /// <summary>
        /// Only the release part of a touch flips UserInput, and only the first time. Later touches
        /// leave it true, so refresh is not fired again. The event is still passed to the base
        /// spinner so it can open its dropdown.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up)
            {
                if (!this.UserInput)
                {
                    this.UserInput = true;
                }
            }

            return base.OnTouchEvent(e);
        }
    }

    /// <summary>
    /// Holds one configured shutter and its computed price. Most values are fixed in the
    /// constructor. The Matching* properties recompute their lists from the current fields on every
    /// access.
    /// </summary>
    public class Shutter : Product
    {
        public List<string> shutterDetails;
        /// <summary>
        /// Reason for the most recent failed match check. Each failing check overwrites it, and the
        /// messages of thrown exceptions append it.
        /// </summary>
        string lastProblem = "";
        public int width;
        public int height;
        /// <summary>
        /// Number of identical shutters. The constructor raises values below 1 to 1, and Price is
        /// multiplied by it.
        /// </summary>
        public int amount;
        /// <summary>
        /// Labour charge for a single shutter, taken after the minimum is applied.
        /// </summary>
        public double work;
        /// <summary>
        /// Total for all amount shutters, materials plus labour.
        /// </summary>
        public double Price;
        public bool outsideOfApperture;
        public bool corner;
        public bool hook;
        public bool hasReciver;
        public bool nhk;
        public bool userSelectedProfile;
        public bool userSelectedTube;
        public bool userSelectedCover;
        public bool userSelectedParameters;
        public Unit profile;
        public TableCover cover;
        public TableTube tube;
        public OneColor hanger;
        public Engine engine;
        public List<UnitElement> elements;
        public SColor color;
        public ControlType controlType;
        public ControlParameter controlParameter;
        public LockingType lockingType;
        public AutoControlType autoControlType;
        public AutoControlType autoRemoteControl;


        public string ControlFullName
        {
            get
            {
                return this.controlType.title;
            }
        }

        public string LockingFullName
        {
            get
            {
                return this.lockingType.title;
            }
        }

        /// <summary>
        /// Each *Names property maps the matching option list to titles in the same order, so a
        /// list position can be used to index the object list.
        /// </summary>
        public List<string> MatchingTubesNames
        {
            get
            {
                List<string> result = new List<string>();

                foreach (TableTube tube in this.MatchingTubes)
                {
                    result.Add(tube.title);
                }

                return result;
            }
        }

        public List<string> MatchingCoversNames
        {
            get
            {
                List<string> result = new List<string>();

                foreach (TableCover cover in this.MatchingCovers)
                {
                    result.Add(cover.title);
                }

                return result;
            }
        }

        public List<string> MatchingProfilesNames
        {
            get
            {
                List<string> result = new List<string>();

                foreach (TableProfile profile in this.MatchingProfiles)
                {
                    result.Add(profile.title);
                }

                return result;
            }
        }

        public List<string> MatchingLockNames
        {
            get
            {
                List<string> result = new List<string>();

                foreach (LockingType lockElement in this.MatchingLockingTypes)
                {
                    result.Add(lockElement.title);
                }

                return result;
            }
        }

        public List<string> MatchingControlParametersNames
        {
            get
            {
                // MatchingControlParameters is null when the control type has no sub-types. An
                // empty list is returned here instead, so a spinner adapter can bind to it.
                if (this.MatchingControlParameters == null)
                {
                    return new List<string>();
                }
                List<string> result = new List<string>();

                foreach (ControlParameter controlElement in this.MatchingControlParameters)
                {
                    result.Add(controlElement.title);
                }

                return result;
            }
        }

        public List<string> MatchingControlNames
        {
            get
            {
                List<string> result = new List<string>();

                foreach (ControlType controlElement in this.MatchingControlTypes)
                {
                    result.Add(controlElement.title);
                }

                return result;
            }
        }

        /// <summary>
        /// A profile qualifies when its colour exists for the chosen colour, at least one of its
        /// covers fits, and its maxWidth covers the requested width.
        /// </summary>
        public List<TableProfile> MatchingProfiles
        {
            get
            {
                List<TableProfile> matchingProfiles = new List<TableProfile>();
                foreach (TableProfile profile in DataBase.priceBase.tableProfiles)
                {
                    if (MatchProfileCovers(profile) && MatchWidthProfile(profile))
                    {
                        matchingProfiles.Add(profile);
                    }
                }
                return matchingProfiles;
            }
        }

        public List<TableCover> MatchingCovers
        {
            get
            {
                int addWidth = 0;
                // When mounted on the opening, the profile's extra width counts toward the area
                // limit checked in MatchCover.
                if (this.outsideOfApperture)
                {
                    addWidth = this.TableProfile.addWidth;
                }
                return this.TableProfile.covers.FindAll(cover => this.MatchCover(cover, this.TableProfile.maxArea, addWidth));
            }
        } 

        /// <summary>
        /// Tubes are listed from the current cover, so cover must be settled before this is read.
        /// </summary>
        public List<TableTube> MatchingTubes
        {
            get
            {
                int addHeight = 0;
                // Mounting on the opening adds the cover's height to the height a tube must
                // handle.
                if (this.outsideOfApperture)
                {
                    addHeight = this.cover.coverHeight;
                }
                return this.cover.tubes.FindAll(tube => this.MatchTube(tube, addHeight));
            }
        }

        public List<LockingType> MatchingLockingTypes
        {
            get
            {
                return DataBase.priceBase.lockingTypes.FindAll(this.MatchLockingType);
            }
        }

        public List<ControlType> MatchingControlTypes
        {
            get
            {
                return DataBase.priceBase.controlTypes.FindAll(this.MatchControlType);
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when the control type has no sub-types. Callers
        /// must test for null.
        /// </summary>
        public List<ControlParameter> MatchingControlParameters
        {
            get
            {
                if (this.controlType.types != null)
                {
                    return this.controlType.types.FindAll(this.MatchControlParameter);
                }

                return null;
            }
        }

        /// <summary>
        /// Overall width: the given width plus the profile's addWidth when mounted on the opening,
        /// otherwise just the given width.
        /// </summary>
        public int WidthTotal
        {
            get
            {
                int addWidth = 0;
                if (this.outsideOfApperture)
                {
                    addWidth = this.TableProfile.addWidth;
                }
                return (this.width + addWidth);
            }
        }

        /// <summary>
        /// Overall height: the given height plus the cover's coverHeight when mounted on the
        /// opening.
        /// </summary>
        public int HeigthTotal
        {
            get
            {
                int addHeight = 0;
                if (this.outsideOfApperture)
                {
                    addHeight = this.cover.coverHeight;
                }
                return (this.height + addHeight);
            }
        }

        public float Area
        {
            get
            {
                // Converts square millimetres to square metres, rounded to two places. For
                // example, 1200 × 1500 mm gives 1,800,000 / 1,000,000 = 1.8.
                return (float)Math.Round((float)this.WidthTotal * this.HeigthTotal / 1000000.0f, 2);
            }
        }

        /// <summary>
        /// Weight is the profile's weight per square metre times Area, rounded to two places.
        /// Weight 4.5 at 1.8 m² gives 8.1.
        /// </summary>
        public float Weight
        {
            get
            {
                return (float)Math.Round((this.TableProfile.weight * this.Area), 2);
            }
        }


        /// <summary>
        /// Looks the profile up again by title on every access. It returns null if profile's title
        /// has no entry in tableProfiles.
        /// </summary>
        public TableProfile TableProfile
        {
            get
            {
                return DataBase.priceBase.tableProfiles.Find(item => item.title == this.profile.title);
            }
        }

        public Unit CoverUnit
        {
            get
            {
                return DataBase.priceBase.covers.Find(item => item.title == this.cover.title);
            }
        }

        /// <summary>
        /// Picks the height limit used by MatchTube. The default hanger uses the tube's
        /// manualMaxHeight, and any other hanger uses driveMaxHeight.
        /// </summary>
        public bool UseMaxHeightForManual
        {
            get
            {
                if (this.hanger.title == DataBase.priceBase.defaultHanger)
                {
                    return true;
                }
                return false;
            }
        }

        //заполняет список элементов
        public void CollectElements()
        {
            // Appends to elements without clearing or de-duplicating, so an element id that
            // appears in several sources is priced once per occurrence. Calling this twice would
            // double the list. Colour-dependent sources are filtered by color.id.
            this.elements.AddRange(this.profile.colors.Find(x => x.title == this.color.id).elements);
            this.elements.AddRange(this.CoverUnit.colors.Find(x => x.title == this.color.id).elements);

            OneColor tubeOneColor = DataBase.priceBase.tubes.Find(x => x.title == tube.title);
            this.elements.AddRange(tubeOneColor.elements);

            // The always group contributes its plain elements and, if present, its elements for
            // the chosen colour.
            if (DataBase.priceBase.always.elements != null)
            {
                this.elements.AddRange(DataBase.priceBase.always.elements);
            }
            if (DataBase.priceBase.always.colors != null)
            {
                this.elements.AddRange(DataBase.priceBase.always.colors.Find(x => x.title == this.color.id).elements);
            }
            // Lock elements are skipped for automatic control, matching the "no locking" detail
            // line written in the constructor.
            if (this.controlType.id != Persistance.autoControlTypeID && this.lockingType != null)
            {
                if (lockingType.elements != null)
                {
                    this.elements.AddRange(this.lockingType.elements);
                }
            }
            this.elements.AddRange(this.hanger.elements);
            if (this.controlType.elements != null)
            {
                this.elements.AddRange(this.controlType.elements);
            }
            if (this.controlParameter != null)
            {
                if (this.controlParameter.elements != null)
                {
                    this.elements.AddRange(this.controlParameter.elements);
                }
            }
            // Only the first corner entry is used, filtered by colour.
            if (this.corner)
            {
                this.elements.AddRange(DataBase.priceBase.corners[0].colors.Find(x => x.title == this.color.id).elements);
            }
            // For automatic control, a standalone control unit is added only when the engine has
            // no built-in receiver. The hook is added only when the engine is NHK, has no receiver
            // and hook was requested.
            if (this.controlType.id == Persistance.autoControlTypeID)
            {
                this.elements.AddRange(this.engine.elements);
                if (engine != null && !engine.hasReciever)
                {
                    this.elements.AddRange(this.autoControlType.elements);
                }
                this.elements.AddRange(this.autoRemoteControl.elements);
                if (engine != null && !engine.hasReciever)
                {
                    if (engine.NHK)
                    {
                        if (this.hook)
                        {
                            this.elements.AddRange(DataBase.priceBase.hooks[0].elements);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prices every collected element and returns the material sum. cutSum receives the part of
        /// that sum from elements that need cutting, which the constructor uses to derive labour.
        /// </summary>
        public double CalculateElements(out float cutSum)
        {
            double sum = 0;
            float cutUnitsSum = 0;
            // заполняем переменные для мат. парсера
            MathSolver.parameters = new Dictionary<string, string>();
            // Replaces the shared parameter dictionary with a full variable set, because the
            // earlier match checks left only partial sets in it.
            MathSolver.parameters.Add("cutExtra", DataBase.priceBase.cutExtra.ToString(Persistance.ci));
            MathSolver.parameters.Add("width", this.WidthTotal.ToString());
            MathSolver.parameters.Add("height", this.HeigthTotal.ToString());
            MathSolver.parameters.Add("outsideOfApperture", this.outsideOfApperture.ToString());
            MathSolver.parameters.Add("color", this.color.id);
            MathSolver.parameters.Add("corner", this.corner.ToString());
            MathSolver.parameters.Add("profile", this.profile.title);
            MathSolver.parameters.Add("controlType", this.controlType.id);
            if (this.controlParameter != null)
            {
                MathSolver.parameters.Add("controlParameter", this.controlParameter.title);
            }
            MathSolver.parameters.Add("lockingType", this.lockingType.id);
            MathSolver.parameters.Add("coverHeight", this.cover.coverHeight.ToString());
            MathSolver.parameters.Add("cover", this.cover.title);
            MathSolver.parameters.Add("tube", this.tube.title);
            MathSolver.parameters.Add("weight", this.Weight.ToString(Persistance.ci));
            MathSolver.parameters.Add("area", this.Area.ToString(Persistance.ci));
            // Lamella count is the height above the bottom plank divided by lamella height,
            // rounded. For example, (1500 − 50) / 39 ≈ 37.2 gives 37.
            int plankCount = (int)Math.Round((this.HeigthTotal - DataBase.priceBase.bottomPlankHeight) / this.TableProfile.profileLamellaHeight);
            this.shutterDetails.Add("ламелей: " + plankCount.ToString() + " шт");
            MathSolver.parameters.Add("lamellaCount", plankCount.ToString());
            foreach (UnitElement element in this.elements)
            {
                // An element's quantity is its amount expression plus the result of every formula
                // whose conditions all hold. Expressions that return null add nothing.
                double multiplier = 0;
                if (element.amount != null)
                {
                    double? solverResult = MathSolver.Calculate(element.amount);

                    if (solverResult != null)
                    {
                        multiplier += (double)solverResult;
                    }
                }
                if (element.formulas != null)
                {
                    foreach (Formula formula in element.formulas)
                    {
                        // A formula with an empty conditions list keeps result true and always
                        // applies.
                        bool result = true;
                        foreach (string condition in formula.conditions)
                        {
                            result &= MathSolver.ConditionSolver(condition);
                        }
                        double? multiply = null;
                        if (result)
                        {
                            multiply = MathSolver.Calculate(formula.formula);
                        }
                        if (multiply != null)
                        {
                            multiplier += (double)multiply;
                        }
                    }
                }

                // Every collected element must exist in the price list by id, otherwise the whole
                // calculation throws.
                Element elementInPriceList = DataBase.priceBase.elements.Find(x => x.id == element.id);
                if (elementInPriceList != null)
                {
                    if (element.NeedCut)
                    {
                        // Cut size is stored in millimetres after removing the cutExtra factor
                        // from the quantity. A quantity of 1.26 with cutExtra 1.05 gives 1200.
                        element.size = Math.Round((multiplier / DataBase.priceBase.cutExtra * 1000),0);
                    }
                    // Quantity is rounded to two places before pricing, so the cost and the detail
                    // line use the same rounded figure.
                    multiplier = Math.Round(multiplier, 2);
                    double elementSum = Math.Round(elementInPriceList.price * multiplier,2);
                    sum += elementSum;
                    // Only cut elements feed the labour base passed back through cutSum.
                    if (element.NeedCut)
                    {
                        cutUnitsSum += (float)elementSum;
                    }
                }
                else
                {
                    throw new Exception("Элемент не найден: ID=" + element.id + " Название: " + element.description);
                }
                // Elements with zero or negative quantity still add their price times quantity to
                // sum, but they get no detail line and their amountFloat is set to 0.
                if (multiplier > 0)
                {
                    this.shutterDetails.Add("код: " + element.id 
                        + "\n название 1: " + element.description 
                        + "\n название 2: " + elementInPriceList.name 
                        + "\n цена: " + elementInPriceList.price.ToString(Persistance.ci) 
                        + " $\n количество: " + multiplier.ToString(Persistance.ci) 
                        + "\n стоимость: " + Math.Round(elementInPriceList.price * multiplier, 2).ToString(Persistance.ci) + " $");
                    element.nameInPriceList = elementInPriceList.name;
                    element.price = elementInPriceList.price;
                    element.amountFloat = multiplier;
                    element.sumPrice = Math.Round(elementInPriceList.price * multiplier, 2);
                }
                else
                {
                    element.amountFloat = 0;
                }
            }
            cutSum = cutUnitsSum;
            return sum;
        }

        /// <summary>
        /// Keeps the current profile if it fits the width, has a fitting cover and exists in the
        /// chosen colour. Otherwise it returns the first width-fitting profile that passes
        /// MatchProfileCovers.
        /// </summary>
        public Unit CheckProfile()
        {
            Unit currentProfile = this.profile;
            // FindAll never returns null, so an empty list is the only case that throws here.
            List<TableProfile> matchedProfilesWidth = DataBase.priceBase.tableProfiles.FindAll(this.MatchWidthProfile);
            if (matchedProfilesWidth == null || matchedProfilesWidth.Count == 0)
            {
                throw new Exception("нет профиля подходящей ширины");
            }
            TableProfile found = matchedProfilesWidth.Find(profile => profile.title == currentProfile.title);
            if (found != null)
            {
                // The cover check passes found.addWidth, but MatchCover applies it only when
                // mounted on the opening.
                List<TableCover> matchedCovers = found.covers.FindAll(cover => this.MatchCover(cover, found.maxArea, found.addWidth));
                OneColor colorMatch = DataBase.priceBase.profiles.Find(x => x.title == currentProfile.title).colors.Find(x => x.title == this.color.id);
                if (matchedCovers != null && matchedCovers.Count != 0 && colorMatch != null)
                {
                    return currentProfile;
                }
            }
            // Filtering may set lastProblem many times. The message then shows whichever check
            // failed last.
            List<TableProfile> matchProfiles = matchedProfilesWidth.FindAll(this.MatchProfileCovers);
            if (matchProfiles == null || matchProfiles.Count == 0)
            {
                throw new Exception("нет подходящего профиля, " + this.lastProblem);
            }
                // Maps the chosen table profile back to the Unit with the same title, which
                // carries the colour and element data.
                return DataBase.priceBase.profiles.Find(profile => profile.title == matchProfiles[0].title);
        }

        /// <summary>
        /// CheckCover, CheckTube and CheckLock keep the given option if its title is still among
        /// the matches, otherwise they fall back to the first match. An empty match list makes the
        /// [0] access throw.
        /// </summary>
        public TableCover CheckCover(TableCover cover)
        {
            if (cover == null)
            {
                return this.MatchingCovers[0];
            }
            foreach (TableCover currentCover in this.MatchingCovers)
            {
                if (currentCover.title == cover.title)
                {
                    return cover;
                }
            }
            return this.MatchingCovers[0];
        }

        public TableTube CheckTube(TableTube tube)
        {
            if (tube == null)
            {
                return this.MatchingTubes[0];
            }
            foreach (TableTube currentTube in this.MatchingTubes)
            {
                if (currentTube.title == tube.title)
                {
                    return tube;
                }
            }
            return this.MatchingTubes[0];
        }

        LockingType CheckLock(LockingType tlock)
        {
            if (tlock == null)
            {
                return this.MatchingLockingTypes[0];
            }
            foreach (LockingType currentLock in this.MatchingLockingTypes)
            {
                if (currentLock.title == tlock.title)
                {
                    return tlock;
                }
            }
            return this.MatchingLockingTypes[0];
        }

        /// <summary>
        /// Both arguments are refs to this.controlType and this.controlParameter. Writing control
        /// changes the field at once, so MatchingControlParameters reads the new control type's
        /// sub-types.
        /// </summary>
        void CheckControlTypeAndSubType(ref ControlType control, ref ControlParameter parameter)
        {
            string controlName = control.title;
            control = this.MatchingControlTypes.Find(x => x.title == controlName);
            // When the current control type no longer fits, the first fitting type and its first
            // fitting sub-type are taken together.
            if (control == null)
            {
                control = this.MatchingControlTypes[0];
                if (this.MatchingControlParameters != null && this.MatchingControlParameters.Count > 0)
                {
                    parameter = this.MatchingControlParameters[0];
                }
                else
                {
                    parameter = null;
                }
            }
            // A kept sub-type is looked up again by title among the fitting sub-types, and becomes
            // null if it no longer fits.
            if (parameter != null)
            {               
                string paramName = parameter.title;
                parameter = this.MatchingControlParameters.Find(x => x.title == paramName);
            }
            // A missing sub-type falls back to the first fitting one. It stays null when the
            // control type has none.
            if (parameter == null)
            {
                if (this.MatchingControlParameters != null && this.MatchingControlParameters.Count > 0)
                {
                    parameter = this.MatchingControlParameters[0];
                }
            }
        }

        //совпадение ширины с допустимой шириной профиля
        bool MatchWidthProfile(TableProfile profile)
        {
            // With width 1200 mounted on the opening and addWidth 100, a profile needs maxWidth of
            // at least 1300.
            int addWidth = 0;
            if (this.outsideOfApperture)
            {
                addWidth = profile.addWidth;
            }
            if (profile.maxWidth >= (this.width + addWidth))
            {
                return true;
            }
            return false;
        }

        bool MatchProfileCovers(TableProfile profile)
        {
            // A profile without the chosen colour is rejected before its covers are examined.
            // Otherwise one fitting cover is enough.
            if (DataBase.priceBase.profiles.Find(x => x.title == profile.title).colors.Find(x => x.title == this.color.id) == null)
            {
                this.lastProblem = "нет подходящего цвета профиля";
                return false;
            }
            foreach (TableCover cover in profile.covers)
            {
                if (this.MatchCover(cover, profile.maxArea, profile.addWidth))
                {
                    return true;
                }
            }
            return false;
        }

        bool MatchCover(TableCover cover, float maxArea, int addWidthProf)
        {
            // Rejects covers not offered in the chosen colour, then covers whose overall area
            // exceeds the profile's maxArea. It accepts a cover if any of its tubes can handle the
            // height.
            if (DataBase.priceBase.covers.Find(x => x.title == cover.title).colors.Find(x => x.title == this.color.id) == null)
            {
                this.lastProblem = "нет подходящего цвета короба";
                return false;
            }
            int addHeight = 0;
            int addWidth = 0;
            if (this.outsideOfApperture)
            {
                addHeight = cover.coverHeight;
                addWidth = addWidthProf;
            }
            // Area is computed in square metres like Area, but from this cover's height, not from
            // the currently selected cover.
            if (((float)this.width + addWidth) * ((float)this.height + addHeight) / 1000000.0f > maxArea)
            {
                this.lastProblem = "превышена допустимая площадь";
                return false;
            }
            var matchHeight = cover.tubes.FindAll(tube => this.MatchTube(tube, addHeight));
            if (matchHeight != null && matchHeight.Count != 0)
            {
                return true;
            }
            return false;
        }

        bool MatchTube(TableTube tube, int addHeight)
        {
            // The limit compared depends on the current hanger, so hanger must be set before any
            // tube, cover or profile matching runs.
            if ((this.UseMaxHeightForManual && tube.manualMaxHeight >= (this.height + addHeight))
                || (!this.UseMaxHeightForManual && tube.driveMaxHeight >= (this.height + addHeight)))
            {
                return true;
            }
            // Sets lastProblem only on failure. A passing tube leaves any earlier message in
            // place.
            this.lastProblem = "нет подходящего вала, превышена допустимая высота";
            return false;
        }

        bool MatchLockingType(LockingType locking)
        {
            if (locking.conditions != null && locking.conditions.Count > 0)
            {
                // Lock conditions see only profile and controlType. A lock with no conditions
                // always matches.
                MathSolver.parameters = new Dictionary<string, string>();
                MathSolver.parameters.Add("profile", this.profile.title);
                MathSolver.parameters.Add("controlType", this.controlType.id);
                foreach (var condition in locking.conditions)
                {
                    if (!MathSolver.ConditionSolver(condition))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A control type matches when all its conditions hold for weight, overall size and tube.
        /// If it has sub-types, at least one of them must also match.
        /// </summary>
        bool MatchControlType(ControlType controlType)
        {
            MathSolver.parameters = new Dictionary<string, string>();
            MathSolver.parameters.Add("weight", this.Weight.ToString(Persistance.ci));
            MathSolver.parameters.Add("height", this.HeigthTotal.ToString());
            MathSolver.parameters.Add("width", this.WidthTotal.ToString());
            MathSolver.parameters.Add("tube", this.tube.title);
            if (controlType.conditions != null && controlType.conditions.Count > 0)
            {
                foreach (var condition in controlType.conditions)
                {
                    if (!MathSolver.ConditionSolver(condition))
                    {
                        return false;
                    }
                }
            }
            if (controlType.types != null && controlType.types.Count > 0)
            {
                bool match = false;
                foreach (var type in controlType.types)
                {
                    if (this.MatchControlParameter(type))
                    {
                        match = true;
                    }
                }
                if (!match)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sub-type conditions get the same four variables as the control type check. A sub-type
        /// with no conditions always matches.
        /// </summary>
        bool MatchControlParameter(ControlParameter controlParameter)
        {
            MathSolver.parameters = new Dictionary<string, string>();
            MathSolver.parameters.Add("weight", this.Weight.ToString(Persistance.ci));
            MathSolver.parameters.Add("height", this.HeigthTotal.ToString());
            MathSolver.parameters.Add("width", this.WidthTotal.ToString());
            MathSolver.parameters.Add("tube", this.tube.title);
            if (controlParameter.conditions != null && controlParameter.conditions.Count > 0)
            {
                foreach (var condition in controlParameter.conditions)
                {
                    if (!MathSolver.ConditionSolver(condition))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Options are given as titles. The order of steps matters because each Matching property
        /// reads the choices made before it: hanger, then profile, cover, tube, control, lock,
        /// engine, and pricing last.
        /// </summary>
        public Shutter(int width, int height, int amount, bool outsideOfApperture, string color, bool corner, string profile,
            string cover, string tube, string controlType, string lockingType, string controlParameter, string hanger,
            bool hasReciever, bool nhk, bool hook, string remote, string autoControlType)
        {
            this.shutterDetails = new List<string>();
            this.hasReciver = hasReciever;
            this.nhk = nhk;
            this.hook = hook;

            //работа с размерами
            this.width = width;
            this.height = height;
            if (amount < 1)
            {
                amount = 1;
            }
            this.amount = amount;
            this.outsideOfApperture = outsideOfApperture;

            // Unknown titles for colour, profile, control, lock, control unit and remote fall back
            // to the first entry of their list in the price base.
            SColor colorToTest = DataBase.priceBase.colors.Find(x => x.title == color);
            if (colorToTest == null)
            {
                colorToTest = DataBase.priceBase.colors[0];
            }
            this.color = colorToTest;
            this.corner = corner;

            Unit profileToTest = DataBase.priceBase.profiles.Find(x => x.title == profile);
            if (profileToTest == null)
            {
                profileToTest = DataBase.priceBase.profiles[0];
            }
            this.profile = profileToTest;

            ControlType controlToTest = DataBase.priceBase.controlTypes.Find(x => x.title == controlType);
            if (controlToTest == null)
            {
                controlToTest = DataBase.priceBase.controlTypes[0];
            }
            this.controlType = controlToTest;

            this.lockingType = DataBase.priceBase.lockingTypes.Find(x => x.title == lockingType);
            if (this.lockingType == null)
            {
                this.lockingType = DataBase.priceBase.lockingTypes[0];
            }

            this.autoControlType = DataBase.priceBase.autoControlTypes.Find(x => x.title == autoControlType);
            if (this.autoControlType == null)
            {
                this.autoControlType = DataBase.priceBase.autoControlTypes[0];
            }

            this.autoRemoteControl = DataBase.priceBase.autoRemoteControls.Find(x => x.title == remote);
            if (this.autoRemoteControl == null)
            {
                this.autoRemoteControl = DataBase.priceBase.autoRemoteControls[0];
            }

            // The hanger is first resolved to a valid title, falling back to the first hanger, so
            // SetHangers can look it up.
            OneColor hangerToTest = DataBase.priceBase.hangers.Find(x => x.title == hanger);
            if (hangerToTest == null)
            {
                hanger = DataBase.priceBase.hangers[0].title;
            }
            else
            {
                hanger = hangerToTest.title;
            }
            // An early hanger is needed because MatchTube, reached through CheckProfile, reads
            // UseMaxHeightForManual.
            SetHangers(hanger, this.controlType, this.lockingType);

            this.profile = CheckProfile();
            TableProfile tableProfile = DataBase.priceBase.tableProfiles.Find(x => x.title == this.profile.title);
            // The requested cover and tube are looked up only within the chosen profile and cover.
            // A title from elsewhere becomes null and then falls back to the first match.
            TableCover coverToTest = tableProfile.covers.Find(x => x.title == cover);
            this.cover = CheckCover(coverToTest);
           
            TableTube tubeToTest = this.cover.tubes.Find(x => x.title == tube);
            this.tube = CheckTube(tubeToTest);
            
            // An empty sub-type title, or a control type without sub-types, leaves
            // controlParameter null, so CheckControlTypeAndSubType picks the default.
            if (controlParameter != "" && this.controlType.types != null)
            {
                this.controlParameter = this.controlType.types.Find(x => x.title == controlParameter);
            }

            CheckControlTypeAndSubType(ref this.controlType, ref this.controlParameter);

            // The lock is checked after the control type, because MatchLockingType passes
            // controlType.id to its conditions.
            this.lockingType = CheckLock(this.lockingType);
            // Hangers are set again now that control and lock are final. For non-automatic
            // control, this replaces the requested hanger with the lock's hanger or the default
            // one.
            SetHangers(hanger, this.controlType, this.lockingType);
            this.elements = new List<UnitElement>();
            if (this.controlType.id == Persistance.autoControlTypeID)
            {
                // Searches for an engine, moving to the next fitting tube first. When the tubes
                // run out, it moves to the next fitting cover and its first tube, and it throws
                // once all covers are tried. If the current item is not in its list, IndexOf
                // returns -1 and the search restarts at index 0.
                do
                {
                    this.engine = CheckEngine(hasReciever, nhk);
                    if (this.engine == null)
                    {
                        if (this.MatchingTubes.IndexOf(this.tube) < (this.MatchingTubes.Count - 1))
                        {
                            this.tube = CheckTube(this.MatchingTubes[this.MatchingTubes.IndexOf(this.tube) + 1]);
                            this.engine = CheckEngine(hasReciever, nhk);
                        }
                        else if (this.MatchingCovers.IndexOf(this.cover) < (this.MatchingCovers.Count - 1))
                        {
                            this.cover = CheckCover(this.MatchingCovers[this.MatchingCovers.IndexOf(this.cover) + 1]);
                            this.tube = CheckTube(this.MatchingTubes[0]);
                            this.engine = CheckEngine(hasReciever, nhk);
                        }
                        else
                        {
                            this.engine = CheckEngine(hasReciever, nhk);
                            if (this.engine == null)
                            {
                                throw new Exception("Нет подходящего двигателя." + this.lastProblem);
                            }
                        }                                               
                    }
                } while (this.engine == null);
            }

            // Elements can only be collected once every option, including the engine, is fixed.
            this.CollectElements();
            float cutSum;
            double valuePrice = this.CalculateElements(out cutSum);

            //высчитываем работу
            double workValue = Math.Round((cutSum * DataBase.priceBase.workPercent));
            // Labour is the rounded cut-material cost times workPercent, with a floor of minWork.
            // A cut sum of 100 at 0.15 gives 15, raised to 20 if minWork is 20.
            if (workValue < DataBase.priceBase.minWork)
            {
                workValue = DataBase.priceBase.minWork;
            }
            this.work = workValue;
            // Material and labour are both per shutter. For example, (200 + 20) × 2 gives 440.
            this.Price = (valuePrice + workValue) * amount;

            this.shutterDetails.Add("работа: " + workValue.ToString(Persistance.ci) + " $");
            this.shutterDetails.Add("указанная ширина: " + this.width.ToString() + " мм");
            this.shutterDetails.Add("указанная высота: " + this.height.ToString() + " мм");
            if (this.outsideOfApperture)
            {
                this.shutterDetails.Add("на проем");
            }
            else
            {
                this.shutterDetails.Add("в проем");
            }
            this.shutterDetails.Add("габаритная ширина: " + this.WidthTotal.ToString() + " мм"); 
            this.shutterDetails.Add("габаритная высота: " + this.HeigthTotal.ToString() + " мм");
            this.shutterDetails.Add("количество: " + this.amount.ToString() + " шт");
            this.shutterDetails.Add("управление: " + this.controlType.title);
            if (this.controlParameter != null)
            {
                this.shutterDetails.Add("подвид упр.: " + this.controlParameter.title);
            }
            else
            {
                this.shutterDetails.Add("подвид упр.: отсутствует");
            }
            // Locking is shown only for non-automatic control, matching how CollectElements skips
            // lock elements.
            if (this.controlType.id != Persistance.autoControlTypeID && this.lockingType != null)
            {
                this.shutterDetails.Add("запирание: " + this.lockingType.title);
            }
            else
            {
                this.shutterDetails.Add("запирание: отсутствует");
            }
            this.shutterDetails.Add("площадь: " + this.Area.ToString(Persistance.ci) + " кв.м");
            this.shutterDetails.Add("вес: " + this.Weight.ToString(Persistance.ci) + " кг");
            this.shutterDetails.Add("цвет: " + this.color.title);
            if (this.corner)
            {
                this.shutterDetails.Add("уголок: да");
            }
            else
            {
                this.shutterDetails.Add("уголок: нет");
            }
            this.shutterDetails.Add("профиль: " + this.TableProfile.title);
            this.shutterDetails.Add("короб: " + this.cover.title);
            this.shutterDetails.Add("вал: " + this.tube.title);
            this.shutterDetails.Add("суммарная стоимость: " + this.Price.ToString(Persistance.ci) + " $");
        }

        //двигатели(разное управление и наличие реселвера)
        Engine CheckEngine(bool hasReciever, bool nhk)
        {
            // Returns the first engine in price-base order that matches, or null when none does.
            return DataBase.priceBase.engines.Find(x => this.MatchEngine(x, hasReciever, nhk));
        }

        bool MatchEngine(Engine eng, bool hasReciever, bool nhk)
        {
            // The receiver flag must match exactly. NHK is compared only for engines without a
            // receiver.
            if (eng.hasReciever != hasReciever)
            {
                return false;
            }
            if (!hasReciever)
            {
                if (eng.NHK != nhk)
                {
                    return false;
                }
            }
            if (eng.conditions != null && eng.conditions.Count > 0)
            {
                // Engine conditions can use only tube and weight.
                MathSolver.parameters = new Dictionary<string, string>();
                MathSolver.parameters.Add("tube", this.tube.title);
                MathSolver.parameters.Add("weight", this.Weight.ToString(Persistance.ci));
                foreach (var condition in eng.conditions)
                {
                    if (!MathSolver.ConditionSolver(condition))
                    {
                        // Builds the failure message from the condition text. The NHK prefix
                        // replaces lastProblem, while without NHK the pieces are appended to the
                        // existing value. A condition with ">" reports the value as too small, and
                        // one with "<" reports it as too large.
                        if (nhk)
                        {
                            this.lastProblem = " C NHK. ";
                        }
                        if (condition.Contains("weight"))
                        {
                            this.lastProblem += "Вес";
                        }
                        if (condition.Contains(">") || condition.Contains(">="))
                        {
                            this.lastProblem += " меньше допустимого.";
                        }
                        if (condition.Contains("<") || condition.Contains("<="))
                        {
                            this.lastProblem += " больше допустимого.";
                        }
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// For automatic control, the requested hanger is kept. Otherwise, a lock with a non-empty
        /// hanger title decides it, and every other case uses the default hanger.
        /// </summary>
        void SetHangers(string hanger, ControlType control, LockingType locking)
        {
            this.hanger = DataBase.priceBase.hangers.Find(x => x.title == hanger);
            if (control.id != Persistance.autoControlTypeID)
            {
                if (locking != null)
                {
                    if (locking.hanger != null)
                    {
                        if (locking.hanger != "")
                        {
                            this.hanger = DataBase.priceBase.hangers.Find(x => x.title == locking.hanger);
                            return;
                        }
                    }

                }
                this.hanger = DataBase.priceBase.hangers.Find(x => x.title == DataBase.priceBase.defaultHanger);
            }
        }
    }
}
