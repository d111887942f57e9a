// Stand-in for Microsoft's TFS client library Microsoft.TeamFoundation.WorkItemTracking.Client:
// a collection's work items. Nothing here creates work items, so every positive id names one.
using System;
using Microsoft.TeamFoundation.Client;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    public class WorkItemStore
    {
        public WorkItemStore(TfsTeamProjectCollection collection) { }

        public WorkItemStore(TeamFoundationServer server) { }

        public WorkItem GetWorkItem(int id)
        {
            if (id <= 0)
                throw new ArgumentException("There is no work item " + id + ".");
            return new WorkItem(id);
        }
    }

    public class WorkItem
    {
        internal WorkItem(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }
}
