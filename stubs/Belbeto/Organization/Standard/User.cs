// Stand-in for the Belbeto platform's organization service user (Belbeto.Organization.Standard.User): a portal user
// as the organization tables hold it.
namespace Belbeto.Organization.Standard
{
    public class User
    {
        public string UserId { get; set; }

        public string UserName { get; set; }
    }
}
