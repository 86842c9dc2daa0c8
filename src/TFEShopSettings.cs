/*
 * Shop price table with one entry per power-up type. Each entry holds a crystal cost and a
 * required score for every power-up level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelraNo.Settings;
using static Lang;
using static TFE;

[SettingsManager]
public class TFEShopSettings : Settings<TFEShopSettings>, ISettingsProvider {
    [Serializable]
    public class PowerUpCosts {
        [Serializable]
        public class PowerUpLevelCost {
            public PowerUpLevel powerUpLevel;
            public int crystalCost;
            public int scoreRequired;

            public PowerUpLevelCost(PowerUpLevel powerUpLevel) {
                this.powerUpLevel = powerUpLevel;
                crystalCost = 100;
                scoreRequired = 100;
            }
        }

        public PowerUpCosts() {
            powerUpCostsPerLevel = new List<PowerUpLevelCost>();
            // Seeds seven level entries by casting 0 through 6 to PowerUpLevel. Each entry
            // defaults to 100 crystals and 100 required score, so new list entries in the
            // Inspector start fully populated.
            for (int k = 0; k < 7; k++) {
                powerUpCostsPerLevel.Add(new PowerUpLevelCost((PowerUpLevel)k));
            }
        }
        public PowerUpTypes powerUpType;
        public List<PowerUpLevelCost> powerUpCostsPerLevel;
    }

    public List<PowerUpCosts> powerUpCosts;
}
