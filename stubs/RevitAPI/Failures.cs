// Stand-in for Autodesk Revit's API (RevitAPI.dll / RevitAPIUI.dll): failure (warning) handling of a
// transaction: the messages posted and the preprocessor that may delete warnings.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum FailureProcessingResult
    {
        Continue = 0,
        ProceedWithCommit = 1,
        ProceedWithRollBack = 2,
        WaitForUserInput = 3,
    }

    /// <summary>
    /// Revit's FailureSeverity also has None and DocumentCorruption; this stub offers only Warning
    /// and Error.
    /// </summary>
    public enum FailureSeverity
    {
        Warning = 1,
        Error = 2,
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureMessageAccessor
    {
        public FailureMessageAccessor(string description, FailureSeverity severity = FailureSeverity.Warning)
        {
            Description = description;
            Severity = severity;
        }

        internal string Description { get; }
        private FailureSeverity Severity { get; }

        public FailureSeverity GetSeverity() => Severity;
    }

    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> messages;

        public FailuresAccessor(IEnumerable<FailureMessageAccessor> messages)
        {
            this.messages = new List<FailureMessageAccessor>(messages);
        }

        public IList<FailureMessageAccessor> GetFailureMessages() => new List<FailureMessageAccessor>(messages);

        // As Revit: only a warning can be deleted.
        public void DeleteWarning(FailureMessageAccessor failure)
        {
            if (failure.GetSeverity() != FailureSeverity.Warning)
                throw new System.ArgumentException("The failure is not a warning.", nameof(failure));
            messages.Remove(failure);
        }
    }
}
