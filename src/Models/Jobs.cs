/*
 * Pairs a numeric job code with its description text.
 */
namespace ixvitor.Models
{
    public class Jobs
    {
        public int Job_Code { get; set; }
        public string Description { get; set; }

    }
}
