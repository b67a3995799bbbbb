/*
 * Shape of the SMS gateway's JSON reply; Send reads only Response.
 */
namespace Elmefen.Services
{
    public class SMSResponse
    {
        public string Response { get; set; }
    }
}
