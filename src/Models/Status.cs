/*
 * Pairs a numeric status id with its description text.
 */
namespace ixvitor.Models
{
    public class Status
    {
        public int id { get; set; }
        public string Description { get; set; }
    }
}
