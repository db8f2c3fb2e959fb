using System.Collections.Generic;
using Qualenia.Xml;

namespace starrealms.ai
{
    // How the AI scores the choices of a card ("global" for any card).
    public class ChoiceEvaluator
    {
        [FromXml(IsRequired = true)]
        public string Card;
        public List<ChoiceEvaluatorItem> ChoiceEvaluators = new List<ChoiceEvaluatorItem>();
    }
}
