// PhoneHost: the phone's part and no more. It starts MasterDrummer, prints the current page after
// each command and reads the user's commands from standard input until "quit" or its end.
using System;

namespace PhoneHost
{
    /// <summary>
    /// Unlike the phone, where the app keeps running with no commands, here it stops as soon as
    /// input ends or "quit" is typed.
    /// </summary>
    public static class Program
    {
        const string Help = "commands: tap N, set N TEXT, back, wait MS, show, quit";

        public static int Main()
        {
            try
            {
                Phone.Start();
                Console.WriteLine(Phone.Show());
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0)
                        continue;
                    Console.WriteLine("> " + line.Trim());
                    int n;
                    bool number = words.Length > 1 && int.TryParse(words[1], out n);
                    n = number ? int.Parse(words[1]) : 0;
                    bool done = true;
                    switch (words[0])
                    {
                        case "tap": done = number && Phone.Tap(n); break;
                        case "set": done = number && Phone.Set(n, words.Length > 2 ? words[2] : ""); break;
                        case "wait": if (done = number) Phone.Wait(n); break;
                        case "back": Phone.Back(); break;
                        case "show": break;
                        case "quit": return 0;
                        default: done = false; break;
                    }
                    if (!done)
                    {
                        Console.WriteLine(Help);
                        continue;
                    }
                    if (Phone.Closed)
                    {
                        Console.WriteLine("the app has closed");
                        return 0;
                    }
                    Console.WriteLine(Phone.Show());
                }
                return 0;
            }
            catch (Exception exception)
            {
                Phone.Fail(exception);
                Console.WriteLine("unhandled exception: " + exception);
                return 1;
            }
        }
    }
}
