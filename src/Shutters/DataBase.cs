/*
 * Loads the price base. It reads a cached JSON file from the app's personal folder, asks the
 * remote database for its last update date, and downloads the full JSON only when that date is
 * newer. It then attaches a USD rate, either scraped from a web page or taken from the last one
 * saved in preferences. The static activity field must be set before GetFromFirebase or GetRate
 * runs, because URLs and preferences come from it. Every network call goes through TimeoutAfter
 * with the shared timeOut, and the result is published in the static priceBase that other screens
 * read.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Preferences;
using HtmlAgilityPack;
using Newtonsoft.Json;

namespace Shutters
{
    public static class DataBase
    {
        /// <summary>
        /// This stays null until GetFromFirebase finds a usable base, and SideDrawer reads it
        /// directly.
        /// </summary>
        public static PriceBaseClass priceBase;
        static float timeOut = 10;  //в секундах - время ожидания интернет запроса (обычно он более короткий)
        public static Android.App.Activity activity;

        /// <summary>
        /// Returns true only when some price base, cached or downloaded, parsed; in that case
        /// priceBase is set and its currencyRateUsd is filled. Returns false when neither source
        /// gives a base or when anything inside the update block throws.
        /// </summary>
        public static async Task<bool> GetFromFirebase()        //получаем из файла или обновляем с FireBase (если есть обновление)
        {
            Console.WriteLine("GetFromFirebase...");
            PriceBaseClass priceBaseFromFB = null;
            // MinValue makes any date read from the server count as newer when there is no usable
            // cached file.
            DateTime oldDate = DateTime.MinValue;

            string jsonText = LoadText("PricesFile");                       //здесь ловается ошибка не запущенного Activity
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(activity);
            ISharedPreferencesEditor editor = prefs.Edit();


            // LoadText returns an empty string for a missing or unreadable file, which skips
            // parsing here.
            if (jsonText != "")                                         //если файл есть - десериализовываем
            {
                Console.WriteLine("found old data file");
                priceBaseFromFB = PriceBaseClass.ParseBase(jsonText);   //десериализовываем 
                if (priceBaseFromFB != null)
                    oldDate = priceBaseFromFB.LastUpdate;               //запоминаем дату текущего файла
            }

            string dateJson = "";
            try
            {
                // A failure or timeout leaves dateJson empty; ParseDate rejects that, so the code
                // falls back to the cached base.
                dateJson = await GetJsonStringFromUrl(activity.GetString(Resource.String.databaseUrl) + "updateData/lastUpdateDate/.json").TimeoutAfter(TimeSpan.FromSeconds(timeOut));
            }
            catch (Exception e)
            {
            }

            // The sync time is recorded whenever the server answers with a valid date, even if no
            // download follows.
            if(ParseDate(dateJson, out DateTime dateDB))
            {
                editor.PutString("lastSync", DateTime.Now.ToString("dd.MM.yyyy HH:mm"));
                editor.Apply();
            }


            Console.WriteLine("date from FB is: " + dateDB.ToString());

            try
            {
                // The date is parsed again into newDate, which holds the same value as dateDB. A
                // newer date starts a full download; an equal or older one keeps the cache.
                if (ParseDate(dateJson, out DateTime newDate) && newDate > oldDate)         //если получилась дата из базы данных и она больше даты файла
                {
                    Console.WriteLine("newDate>oldDate");
                    string jsonFromDB = await GetJsonStringFromUrl(activity.GetString(Resource.String.databaseUrl) + ".json").TimeoutAfter(TimeSpan.FromSeconds(timeOut));
                    PriceBaseClass priceFromDB = PriceBaseClass.ParseBase(jsonFromDB);                      //если получился прайс - обновляем файл
                    // The file is overwritten only with JSON that parsed, so an unparsable
                    // download never replaces the cached file.
                    if (priceFromDB != null)
                    {
                        priceBaseFromFB = priceFromDB;
                        SaveText("PricesFile", jsonFromDB);
                    }
                }

                if (priceBaseFromFB != null)
                {
                    priceBase = priceBaseFromFB;

                    float rateFromWeb = await GetRate();              //пробуем получить текущий курс и сохранить в настройках приложения
                    // GetRate returns 0 when the scrape fails, and in that case the previously
                    // saved rate is kept.
                    if (rateFromWeb != 0)
                    {
                        editor.PutFloat("usdRate", rateFromWeb);
                        editor.Apply();
                    }

                    // Defaults to 0 when no rate has ever been saved.
                    float rate = prefs.GetFloat("usdRate", 0);        //получаем текущий курс межбанка для расчетов и выводим

                    priceBase.currencyRateUsd = rate;
                    return true;
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// Any read error, including a missing file, gives an empty string instead of an exception.
        /// </summary>
        static string LoadText(string filename)
        {
            string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
            try
            {
                return File.ReadAllText(filePath);
            }
            catch (Exception e)
            {
                return "";
            }
        }
        /// <summary>
        /// Overwrites the whole file, and errors from writing go up to the caller.
        /// </summary>
        public static void SaveText(string filename, string text)
        {
            File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename), text);
            Console.WriteLine($"{filename} - file saved");
        }
        /// <summary>
        /// Races the task against a delay. If the task finishes first, the delay is cancelled and
        /// the task's result or exception is passed on. Otherwise a TimeoutException is thrown
        /// while the original task keeps running.
        /// </summary>
        public static async Task<TResult> TimeoutAfter<TResult>(this Task<TResult> task, TimeSpan timeout)
        {
            using (var cts = new CancellationTokenSource())
            {
                Task timeoutTask = Task.Delay(timeout, cts.Token);
                var firstTaskToComplete = await Task.WhenAny(task, timeoutTask);
                if (firstTaskToComplete == task)
                {
                    Console.WriteLine("not timed out");
                    cts.Cancel();
                    return await task;
                }
                else
                {
                    Console.WriteLine("timed out");
                    throw new TimeoutException("Время ожидания истекло.");
                }
            }
        }
        /// <summary>
        /// Creates a new HttpClient for each call; a non-success HTTP status makes GetStringAsync
        /// throw.
        /// </summary>
        public static async Task<string> GetJsonStringFromUrl(string url)
        {
            using (HttpClient client = new HttpClient())
                return await client.GetStringAsync(url);
        }

        /// <summary>
        /// Removes the double quotes that wrap a JSON string value, then accepts only the exact
        /// pattern day.month.year hours:minutes:seconds under the invariant culture. Any other
        /// text, including an empty string, returns false.
        /// </summary>
        public static bool ParseDate(string date, out DateTime dateTime)
        {
            date = date.TrimStart('\"');        //убираем кавычки - потом добавим за одно
            date = date.TrimEnd('\"');

            string format = "dd.MM.yyyy HH:mm:ss";
            return DateTime.TryParseExact(date, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime);
        }

        /// <summary>
        /// Wraps the scrape so that any failure or timeout gives 0, which callers treat as having
        /// no rate.
        /// </summary>
        public static async Task<float> GetRate()
        {
            float rate = 0;
            try
            {
                rate = await GetRateFromUrl("http://" + activity.GetString(Resource.String.currencySource)).TimeoutAfter(TimeSpan.FromSeconds(timeOut));
            }
            catch
            {
            }
            return rate;
        }

        public static async Task<float> GetRateFromUrl(string url)
        {
            string html;
            using (HttpClient client = new HttpClient())
                html = await client.GetStringAsync(url);

            float rate = 0;
            var doc = new HtmlDocument();
            doc.LoadHtml(html);

            // Takes the first div whose class attribute is exactly "currency", then the text of
            // its first strong element, parsed with Persistance.ci. If that text does not parse,
            // rate stays 0.
            float.TryParse(doc.DocumentNode.Descendants("div")
                .FirstOrDefault(x => x.Attributes.Contains("class") && x.Attributes["class"].Value == "currency")
                .Descendants("strong").FirstOrDefault().InnerText, System.Globalization.NumberStyles.Any,
                Persistance.ci, out rate);

            return rate;
        }
    }
}
