// The shell's part of commands and topics that the media module hands to other parts of the program,
// each in its plainest form. The handlers are split by job over the ShellCommands.*.cs files.
namespace FTM.Media
{
    using Microsoft.Practices.CompositeUI;
    using Microsoft.Practices.SmartClient.Library;

    public partial class ShellCommands
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        private WorkItem ActiveWorkItem => ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem ?? WorkItem;
    }
}
