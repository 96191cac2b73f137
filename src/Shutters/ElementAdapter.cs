/*
 * Binds a list of UnitElement to rows of a priced list. Each row shows its number starting at 1,
 * the description, amount, unit price, line sum and size. Amount, price and size are left blank
 * when they are not positive, so rows that carry only a sum show just that. The list is kept by
 * reference, so changes to it appear when the list view redraws.
 */
using System.Collections.Generic;
using Android.App;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Shutters
{
    public class ElementAdapter : BaseAdapter<UnitElement>
    {
        protected List<UnitElement> items;
        protected readonly Activity context;

        /// <summary>
        /// Keeps the caller's list itself, with no copy; Count and the indexer read it live.
        /// </summary>
        public ElementAdapter(Activity context, List<UnitElement> items) : base()
        {
            this.context = context;
            this.items = items;
        }
        /// <summary>
        /// Row ids are just positions, so they change if the list is reordered.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        // этот метод генерирует для каждой строки
        // представление из ранее определенного файла Layout,
        // находит в нем формы для вывода элементов и
        // возвращает этот вариант представления
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView; // Повторно используем представление, если оно не null (Because list is so long!)
            if (view == null) // В противном случае создаем новое представление
                view = context.LayoutInflater.Inflate(Resource.Layout.Item_element_list, null);

            // A reused view still holds the previous row's text, which is why every field below is
            // set on each call, including the blanks.
            UnitElement element = items[position];

            // Position 0 is shown as "1".
            view.FindViewById<TextView>(Resource.Id.numberElement).Text = (position + 1).ToString(Persistance.ci);
            view.FindViewById<TextView>(Resource.Id.description).Text = element.description;

            if (element.amountFloat > 0)
                view.FindViewById<TextView>(Resource.Id.amountFloat).Text = element.amountFloat.ToString(Persistance.ci);
            else
                view.FindViewById<TextView>(Resource.Id.amountFloat).Text = "";

            if (element.price > 0)
                view.FindViewById<TextView>(Resource.Id.price).Text = element.price.ToString(Persistance.ci);
            else
                view.FindViewById<TextView>(Resource.Id.price).Text = "";

            // The sum is always printed, even when it is zero.
            view.FindViewById<TextView>(Resource.Id.sumPrice).Text = element.sumPrice.ToString(Persistance.ci);

            if (element.size > 0)
                view.FindViewById<TextView>(Resource.Id.sizeText).Text = element.size.ToString(Persistance.ci);
            else
                view.FindViewById<TextView>(Resource.Id.sizeText).Text = "";

            return view;
        }

        // Indexer и Count (подсчет) являются требуемыми методами и должны быть определены
        public override int Count
        {
            get { return items.Count; }
        }

        // Индексер (индексатор) является обязательным методом и должны быть определены
        public override UnitElement this[int position]
        {
            get { return items[position]; }
        }
    }
}
