// Stand-in for the Belbeto platform's organization service: Belbeto.Organization.Standard.Users, a list of users.
using System.Collections.Generic;

namespace Belbeto.Organization.Standard
{
    public class Users : List<User>
    {
    }
}
