/*
 * Shows the shutter being edited as a priced list in landscape. From EditorActivity.shutter it
 * takes the elements with a positive amount and orders them: elements with NeedCut first, then a
 * work row carrying shutter.work, then the other elements, then a total row carrying
 * shutter.Price. That list goes to ElementAdapter under a column header. If no shutter is set, the
 * screen stays empty.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Shutters
{
    [Activity( Label  = "ElementsListActivity", ScreenOrientation = ScreenOrientation.Landscape,HardwareAccelerated  = true)]
    public class ElementsListActivity : AppCompatActivity
    {
        ListView elementsListView;
        View header;
        ElementAdapter elementsAdapter;
        /// <summary>
        /// This list is static and rebuilt in each OnCreate, so it always holds the rows for the
        /// latest shutter.
        /// </summary>
        public static List<UnitElement> elements;
        Shutter shutter;

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.elementsList);
            elementsListView = FindViewById<ListView>(Resource.Id.elementsListView);
            shutter = EditorActivity.shutter;

            if (shutter != null)
            {
                elements = new List<UnitElement>();
                foreach (var el in shutter.elements)
                {
                    if (el.amountFloat > 0 && el.NeedCut)
                        elements.Add(el);
                }
                // The work row has only a description and a sum; with zero amount, price and size,
                // the adapter leaves those cells blank.
                UnitElement workElement = new UnitElement();        //добавляем работы
                workElement.description = "РАБОТА";
                workElement.sumPrice = shutter.work;
                elements.Add(workElement);

                foreach (var el in shutter.elements)
                {
                    if (el.amountFloat > 0 && !el.NeedCut)
                        elements.Add(el);
                }

                UnitElement totalElement = new UnitElement();        //добавляем итог
                totalElement.description = "ИТОГО";
                // The total comes from shutter.Price, not from adding up the rows above.
                totalElement.sumPrice = shutter.Price;
                elements.Add(totalElement);

                header = LayoutInflater.Inflate(Resource.Layout.Item_element_list_header, null);
                // The header is added before the adapter is set, which older Android versions
                // require for header views.
                elementsListView.AddHeaderView(header);

                elementsAdapter = new ElementAdapter(this, elements);   // создаем адаптер, который кладет каждый элемент списка в представление строки

                elementsListView.Adapter = elementsAdapter;           // применяем адаптер к нашему лист бокс
                elementsListView.Invalidate();
            }
        }
    }
}
