/*
 * Describes one contract; its coordinates and Life are plain strings, with no parsing or
 * validation here.
 */
namespace ixvitor.Models
{
    public class Contracts
    {
        //The contract ID
        public int Contract_ID { get; set; }

        //Contract Description
        public string Contract_Description { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public string Life { get; set; }
    }
}
