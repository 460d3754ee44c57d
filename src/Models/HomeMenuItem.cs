namespace ixvitor.Models
{
    /// <summary>
    /// Plain data for one home menu entry: ID, title and image.
    /// </summary>
    public class HomeMenuItem
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
    }
}
