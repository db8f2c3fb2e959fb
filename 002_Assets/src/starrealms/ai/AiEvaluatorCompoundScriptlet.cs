using System.Collections.Generic;

namespace starrealms.ai
{
    // A scriptlet made of the scriptlets nested in its XML element.
    public abstract class AiEvaluatorCompoundScriptlet : AiEvaluatorScriptlet
    {
        public List<AiEvaluatorScriptlet> children = new List<AiEvaluatorScriptlet>();
    }
}
