using System;

namespace NorlaLia
{
    /// <summary>
    /// One row of the URL-list grid; the grid generates its columns 0-4 from these properties in
    /// this order.
    /// </summary>
    public class Person
    {
        public Uri URL { get; set; }
        public string P { get; set; }
        public string Words { get; set; }
        public Uri MainSource { get; set; }
        public string MainP { get; set; }
    }
}
