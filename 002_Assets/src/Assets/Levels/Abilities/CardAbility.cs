/*
 * Defines the base type for card abilities and the choice mechanism built on it. Abilities with
 * XML-bound fields act as templates: CreateInstance clones one for each use and gives it a fresh
 * id from the game. ChoiceAbility extends this by cloning every option, so each instance owns its
 * own sub-abilities. ChoiceItem pairs an option with its display title, and CompleteMissionAbility
 * runs a mission's reveal and its effect in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Qualenia.Xml;

    public class CardAbility
    {
        [FromXmlAttribute]
        public CardAbilityCondition condition;
        [FromXmlAttribute]
        public bool overrideAuto = false;
        [FromXmlAttribute]
        public string title;

        /// <summary>
        /// This stays -1 on templates; each clone made by CreateInstance gets the next id from
        /// GameState.
        /// </summary>
        public int AbilityInstanceId = -1;

        public CardAbility()
        {
        }

        public virtual CardAbility CreateInstance(GameState game)
        {
            // MemberwiseClone copies fields shallowly, so reference-type fields point at the same
            // objects as in the template. ChoiceAbility overrides this method to clone its items.
            CardAbility ca = this.MemberwiseClone() as CardAbility;
            ca.AbilityInstanceId = game.NextAbilityInstanceId();
            return ca;
        }

        public virtual void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
        }
        public virtual string GetDescription()
        {
            return string.Empty;
        }
    }

    public class ChoiceItem
    {
        public CardAbility Ability;
        public string Title;
        public ChoiceItem(CardAbility ability)
        {
            // A title from XML takes priority; without one, the ability's own description is
            // shown.
            Title = ability.title ?? ability.GetDescription();
            Ability = ability;
        }

        public ChoiceItem(string atitle, CardAbility ability)
        {
            Title = atitle;
            Ability = ability;
        }

        /// <summary>
        /// Returns the first choice whose ability has exactly the given runtime type, so subclasses
        /// do not match. If nothing matches, it falls back to the first choice, and an empty array
        /// throws.
        /// </summary>
        public static ChoiceItem SelectChoice1(ChoiceItem[] choices, Type choicetype)
        {
            foreach (ChoiceItem choice in choices)
            {
                if (choice.Ability.GetType() == choicetype)
                {
                    return choice;
                }
            }
            return choices[0];
        }
    }

    public class ChoiceAbility : CardAbility
    {
        private ChoiceItem[] mItems;
        public ChoiceAbility()
            : base()
        {
        }

        public ChoiceAbility(params ChoiceItem[] items)
            : base()
        {
            mItems = items;
        }

        public override CardAbility CreateInstance(GameState game)
        {
            ChoiceAbility ch = base.CreateInstance(game) as ChoiceAbility;
            // Each item keeps its title, but its ability is replaced by a fresh instance with its
            // own id.
            ch.mItems = mItems.Select(x => new ChoiceItem(x.Title, x.Ability.CreateInstance(game))).ToArray();
            return ch;
        }
        public ChoiceItem[] Choices
        {
            get { return mItems; }
            set { mItems = value; }
        }

        public override string GetDescription()
        {
            List<string> ls = new List<string>();
            foreach (ChoiceItem c in mItems)
            {
                ls.Add(c.Ability.GetDescription());
            }
            // Joins the option descriptions, for example "Add 2 Trade or Add 2 Combat".
            return string.Join(" or ", ls.ToArray());
        }
    }

    public class CompleteMissionAbility : CardAbility
    {
        private GameCard mission;
        private bool animateReveal;
        public CompleteMissionAbility(GameCard m, bool animate)
            : base()
        {
            mission = m;
            animateReveal = animate;
        }

        public override string GetDescription()
        {
            return base.GetDescription();
        }

        /// <summary>
        /// The mission is revealed, its first ability is used and the mission is marked activated.
        /// Only then is that ability's effect pushed for the current player, and follow-up
        /// processing runs.
        /// </summary>
        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            ctx.game.ActionTaker.RevealMission(mission, true);
            mission.Abilities[0].Use();
            ctx.game.SetMissionActivated(mission, animateReveal);
            ctx.game.PushEffect(ctx.game.currentPlayer, new AbilityEffect(mission.Abilities[0].effect, mission), false);
            ctx.game.ProcessAfterAction(true);
        }
    }
