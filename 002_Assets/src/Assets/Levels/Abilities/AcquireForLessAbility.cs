/*
 * Lowers the acquire cost of one faction's cards by registering a cost-adjusting callback with the
 * game state when the ability is processed.
 */
using System;
using Qualenia.Xml;

    public class AcquireForLessAbility : CardAbility
    {
        [FromXmlAttribute]
        public int costReduction = 1;

        [FromXmlAttribute]
        public StarRealmsFaction faction = StarRealmsFaction.Unaligned;

        public override string GetDescription()
        {
            return "Acquire " + faction + " cards at one less trade";
        }

        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            // A matching card's cost drops by costReduction but never below zero: cost 3 with
            // reduction 1 becomes 2, and cost 0 stays 0. Cards of other factions keep their cost.
            ctx.game.AddAcquireCostEffect((gc, cost) => gc.HasFaction(faction) ? Math.Max(0, cost - costReduction) : cost);
        }
    }

