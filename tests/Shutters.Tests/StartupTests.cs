/*
 * Tests of what the launcher does at start: downloading the price base and exchange rate from the
 * price server, saving them, skipping the download while the base date is unchanged, falling back
 * to the saved file when the server is down, and uploading a CSV price list. Server data is
 * changed directly by HTTP PUT to check when the app reloads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using Android.App;
using Android.Preferences;
using Newtonsoft.Json;
using ReadWriteCsv;
using Xunit;

namespace Shutters.Tests
{
    public class StartupTests : AppTest
    {
        const string Url = "http://localhost:5080/";
        static string PricesFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PricesFile");
        static float SavedPrice() => PriceBaseClass.ParseBase(File.ReadAllText(PricesFile)).elements[0].price;
        /// <summary>
        /// Writes straight into the server's JSON tree; .Result blocks, and a failing status
        /// throws, stopping the test.
        /// </summary>
        static void Put(string path, string json) =>
            new HttpClient().PutAsync(Url + path, new StringContent(json, Encoding.UTF8)).Result.EnsureSuccessStatusCode();

        [Fact]
        public void StartWithServerShowsBaseAndSavesIt()
        {
            StartServer();
            Host.Launch(typeof(MainActivity));
            // The shown version is the base date without seconds.
            Assert.Equal(S(Resource.String.last_base_update) + " 01.12.2026 10:00", Text(Resource.Id.baseVersion));
            Assert.True(Shown(Resource.Id.logWithPass) && Shown(Resource.Id.logNoPass) && Shown(Resource.Id.baseVersion));
            Assert.False(Shown(Resource.Id.progressBar));
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), PriceBaseClass.ParseBase(File.ReadAllText(PricesFile)).LastUpdate);
            var prefs = PreferenceManager.GetDefaultSharedPreferences(Host.Current);
            Assert.Equal(41.25f, prefs.GetFloat("usdRate", 0));
            // lastSync must begin with today's date in dd.MM.yyyy form.
            Assert.Equal(DateTime.Now.ToString("dd.MM.yyyy"), prefs.GetString("lastSync", null)[..10]);
            Assert.Equal(S(Resource.String.last_sync) + " " + prefs.GetString("lastSync", null), Text(Resource.Id.lastSync));
            Assert.Equal(41.25f, DataBase.priceBase.currencyRateUsd);
        }

        [Fact]
        public void BaseIsDownloadedOnlyWhenItsDateChanges()
        {
            StartServer();
            Host.Launch(typeof(MainActivity));
            Put("priceList/0/price/.json", "99");
            Host.Launch(typeof(MainActivity));
            // A changed price alone leaves the old value in memory and on disk, since the base
            // date is the same.
            Assert.Equal(11, DataBase.priceBase.elements[0].price);
            Assert.Equal(11, SavedPrice());
            // Moving the date forward makes the next launch download the changed base.
            Put("updateData/lastUpdateDate/.json", "\"02.12.2026 10:00:00\"");
            Host.Launch(typeof(MainActivity));
            Assert.Equal(99, DataBase.priceBase.elements[0].price);
            Assert.Equal(99, SavedPrice());
            Assert.EndsWith(" 02.12.2026 10:00", Text(Resource.Id.baseVersion));
        }

        [Fact]
        public void ServerDownWithoutBaseShowsError()
        {
            // No server and no saved file: the connect error is shown, both login buttons hidden
            // and no file written.
            Host.Launch(typeof(MainActivity));
            Assert.Contains(S(Resource.String.database_connect_error), Host.Toasts);
            Assert.False(Shown(Resource.Id.logWithPass) || Shown(Resource.Id.logNoPass));
            Assert.False(File.Exists(PricesFile));
        }

        [Fact]
        public void ServerDownStartsFromSavedBase()
        {
            StartServer();
            Host.Launch(typeof(MainActivity));
            StopServer();
            // Clearing the base in memory makes the second launch rely only on the saved file.
            DataBase.priceBase = null;
            Host.Launch(typeof(MainActivity));
            Assert.Empty(Host.Toasts);
            Assert.True(Shown(Resource.Id.logWithPass) && Shown(Resource.Id.logNoPass));
            Assert.EndsWith(" 01.12.2026 10:00", Text(Resource.Id.baseVersion));
            Assert.Equal(41.25f, DataBase.priceBase.currencyRateUsd);
        }

        [Fact]
        public void CsvPriceListIsUploaded()
        {
            StartServer();
            Host.Launch(typeof(MainActivity));
            var upload = ReaderClass.ReadTest(Host.Current, "prices.csv");
            Host.Pump(() => upload.IsCompleted);
            var list = JsonConvert.DeserializeObject<List<Element>>(new HttpClient().GetStringAsync(Url + "priceList/.json").Result);
            // The expected list covers a comma inside a name, an empty name and decimal prices.
            Assert.Equal(new[] { "A1|Plain|10.5", "B2|Box, white|3", "C3|Tube|0.25", "D4||0" },
                list.ConvertAll(e => e.id + "|" + e.name + "|" + e.price.ToString(Persistance.ci)));

            StopServer();
            upload = ReaderClass.ReadTest(Host.Current, "prices.csv");
            Host.Pump(() => upload.IsCompleted);
            // With the server stopped the upload faults; Task.Exception wraps the
            // HttpRequestException in an AggregateException.
            Assert.IsType<HttpRequestException>(upload.Exception?.InnerException);
        }
    }
}
