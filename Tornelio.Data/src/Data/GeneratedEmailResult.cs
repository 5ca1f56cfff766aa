/*
 * Holds the outcome of generating an email: a success flag, subject and body.
 */
namespace Tornelio.Data
{
    public class GeneratedEmailResult
    {
    	public bool Success { get; set; }
    	
    	public string Subject { get; set; }
    	
    	public string Body { get; set; }
    }
}
