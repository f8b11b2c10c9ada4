// Stand-in for the Belbeto workflow engine's Belbeto.XPDL.Common.Participant: the plain participant of a workflow step.
namespace Belbeto.XPDL.Common
{
    public class Participant : IParticipant
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string OwnerOrgId { get; set; }
        public string OwnerOrgName { get; set; }
    }
}
