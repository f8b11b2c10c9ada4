// Stand-in for the Belbeto platform's organization service: Belbeto.Organization.Standard.User, a portal user
// (a row of OrganizationUsers).
namespace Belbeto.Organization.Standard
{
    public class User
    {
        public string UserId { get; set; }

        /// <summary>The same id as UserId.</summary>
        public string Id { get { return UserId; } set { UserId = value; } }

        public string UserName { get; set; }

        public string LoginId { get; set; }
    }
}
