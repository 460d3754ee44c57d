/*
 * Holds a code string together with a contract ID, contract description and counter.
 */
namespace ixvitor.Models
{
    public class QRcode
    {
        public string Code { get; set; }
        public int Contract_ID { get; set; }
        public string Contract_Description { get; set; }
        public int emp_counter { get; set; }
    }
}
