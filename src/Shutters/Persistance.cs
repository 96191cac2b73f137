/*
 * Holds static values shared across the app: the admin flag, the current user type, a fixed en-US
 * culture for number text, and a helper that compares string lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Shutters
{
    public static class Persistance
    {
        public const string autoControlTypeID = "automatic";
        public static bool isAdmin = false;     //если это имие - при редактировании цены появится дополнительное поле

        /// <summary>
        /// Compares the lists item by item in order with ordinal string equality, and returns false
        /// early when their lengths differ.
        /// </summary>
        public static bool StringListEqual(List<string> list1, List<string> list2)
        {
            if (list1.Count != list2.Count)
                return false;
            for (int i = 0; i < list1.Count; i++)
                if (list1[i] != list2[i])
                    return false;
            return true;
        }



        /// <summary>
        /// en-US uses a dot as the decimal separator, so numbers written and parsed with it read
        /// back the same whatever the device locale.
        /// </summary>
        public static CultureInfo ci = new CultureInfo("en-US");                //для правильного отображения дроби при конвертации в текст
        public static UserType userType = UserType.NotLoggedIn;
    }
}
