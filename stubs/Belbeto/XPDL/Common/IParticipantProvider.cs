// Stand-in for the Belbeto workflow engine's Belbeto.XPDL.Common.IParticipantProvider: a business object that the
// engine asks for the participants of a step.
using System.Collections.Generic;

namespace Belbeto.XPDL.Common
{
    public interface IParticipantProvider
    {
        List<IParticipant> ResolveParticipant(object args);
    }
}
