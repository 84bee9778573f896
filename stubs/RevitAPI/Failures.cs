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

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureMessageAccessor
    {
        public FailureMessageAccessor(string description) { Description = description; }

        internal string Description { get; }
    }

    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> messages;

        public FailuresAccessor(IEnumerable<FailureMessageAccessor> messages)
        {
            this.messages = new List<FailureMessageAccessor>(messages);
        }

        public IList<FailureMessageAccessor> GetFailureMessages() => new List<FailureMessageAccessor>(messages);

        public void DeleteWarning(FailureMessageAccessor failure) => messages.Remove(failure);
    }
}
