/*
 * Empty type with only a parameterless constructor; it holds no data.
 */
namespace Common.Model
{
    public class LinkedInResponse
    {
        public LinkedInResponse()
        {

        }
    }
}
