/*
 * Loads a CSV file bundled in the app's assets, turns each row into a Shutters.Element, and
 * uploads the whole list to Firebase under /priceList/. The asset is read into a string and
 * wrapped back into a stream for CsvFileReader. The list is built synchronously, and only the save
 * task is handed back to the caller.
 */
using Firebase.Xamarin.Database;
using Firebase.Xamarin.Database.Query;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ReadWriteCsv
{
    public class ReaderClass
    {
        public static async Task DataBaseSave(object input)
        {
            // The database address comes from an Android string resource, so the application
            // context must be available. PutAsync replaces whatever is stored at /priceList/ with
            // the serialized input.
            FirebaseClient firebase = new FirebaseClient(Android.App.Application.Context.GetString(Shutters.Resource.String.priceListDatabaseUrl));

            // Add data to the database
            await firebase
              .Child("/priceList/")
              .PutAsync(input);

            System.Console.WriteLine(input?.ToString() + "saved to firebase");
        }

        public static string ReadFile(Android.App.Activity activity, string filename)
        {
            using (StreamReader reader = new StreamReader(activity.Assets.Open(filename)))
            {
                return reader.ReadToEnd();
            }
        }

        public static Task ReadTest(Android.App.Activity activity, string filename)
        {
            var elems = new List<Shutters.Element>();
            using (Stream stream = GenerateStreamFromString(ReadFile(activity, filename)))
            using (CsvFileReader reader = new CsvFileReader(stream))
            {
                CsvRow row = new CsvRow();
                while (reader.ReadRow(row))
                {
                    var elem = new Shutters.Element();
                    elem.id = row[0];
                    // ReadRow returns true only when the row has at least one field, so row[0]
                    // always exists. Missing name or price columns leave those members unset, and
                    // the price is parsed with the culture in Persistance.ci.
                    if (row.Count > 1)
                        elem.name = row[1];
                    if (row.Count > 2)
                    {
                        elem.price= float.Parse(row[2], Shutters.Persistance.ci);
                    }
                    elems.Add(elem);
                }
            }
            return DataBaseSave(elems);
        }

        public static Stream GenerateStreamFromString(string s)
        {
            MemoryStream stream = new MemoryStream();
            // The writer is not disposed, because that would also close the memory stream being
            // returned. Rewinding to position 0 lets the reader start at the beginning.
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
