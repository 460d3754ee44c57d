// Stand-in for the phone: runs the app (Handset.cs) and reads a person's commands, one a line, from
// standard input: type NAME TEXT, tap NAME, pick NAME N, item NAME N. After start and after each
// command it prints the alerts shown and the screen. Application.Quit ends the process.
using System;

namespace Phone
{
    public static class Program
    {
        public static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var handset = new Handset(() =>
            {
                Console.WriteLine("(the app has ended)");
                Environment.Exit(0);
            });
            Print(handset);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line.Trim());
                string error = handset.Command(line);
                if (error != null)
                    Console.WriteLine(error);
                Print(handset);
            }
        }

        static void Print(Handset handset)
        {
            foreach (string alert in handset.TakeAlerts())
                Console.WriteLine("ALERT " + alert);
            Console.Write(handset.Screen());
        }
    }
}
