using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Autodesk.Revit;
using Autodesk.Revit.DB;

/// <summary>
/// Runs during a transaction commit. It deletes every warning so no warning dialog stops the
/// export; errors are left to Revit.
/// </summary>
class ExporterErrorHandle : IFailuresPreprocessor //removes all the warnings
{
    public virtual FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        
        IList<FailureMessageAccessor> fmas = failuresAccessor.GetFailureMessages();
        foreach (FailureMessageAccessor fma in fmas)
        {
            if (fma.GetSeverity() == FailureSeverity.Warning)
                failuresAccessor.DeleteWarning(fma);
        }
        // Continue lets the commit go ahead after the warnings are gone.
        return FailureProcessingResult.Continue;
    }
}
