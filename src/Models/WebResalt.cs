using System;

namespace ixvitor.Models
{
    /// <summary>
    /// A plain pair of an integer ID and a message string.
    /// </summary>
    public class WebResalt
    {
        public int ID { get; set; }

        public String Mesage { get; set; }
    }
}
