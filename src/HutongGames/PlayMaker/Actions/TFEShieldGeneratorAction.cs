/*
 * Picks a mothership without an active shield and turns its shield on, in two steps that share a
 * candidate list on the TFEGP singleton. Evaluate rebuilds the list and branches on whether it is
 * empty. Generate draws from that list, so it expects an Evaluate to have run and found at least
 * one ship.
 */
namespace HutongGames.PlayMaker.Actions {
    using System.Linq;
    using UnityEngine;

    [ActionCategory("TFE")]
    public class TFEShieldGeneratorAction : FsmStateAction {

        public enum Action {
            Evaluate,
            Generate,
        }

        public Action action;

        public FsmEvent shipsAvailable;

        public FsmEvent noShipsAvailable;

        public override void Reset() {
        }

        public override void OnEnter() {

            switch(action) {
                case Action.Evaluate: 

                    // ToList takes a snapshot, so ships that change state after this call stay in
                    // the list until the next Evaluate.
                    SRF.Components.SRSingleton<TFEGP>.Instance.shieldGeneratorShipsCandidates = SRF.Components.SRSingleton<TFEGP>.Instance.activeShips.Where(x => x.shipSubType == global::TFE.EnemySubType.Mothership && !x.isShieldOn).ToList();

                    if(SRF.Components.SRSingleton<TFEGP>.Instance.shieldGeneratorShipsCandidates.Count > 0) {
                        Fsm.Event(shipsAvailable);

                    } else {
                        Fsm.Event(noShipsAvailable);

                    }
                    break;
                case Action.Generate:

                    // The integer overload of Random.Range excludes the maximum, so with 3
                    // candidates the index is 0, 1 or 2.
                    int i = UnityEngine.Random.Range(0, SRF.Components.SRSingleton<TFEGP>.Instance.shieldGeneratorShipsCandidates.Count);

                    SRF.Components.SRSingleton<TFEGP>.Instance.shieldGeneratorShipsCandidates[i].TurnOnShield();

                    break;
            }

            Finish();
        }
    }
}
