/*
 * Carries only a company's id, as read from a job offer row.
 */
namespace RestAPI.Models
{
    public class Company
    {
        public int Id { get; set; }
    }
}
