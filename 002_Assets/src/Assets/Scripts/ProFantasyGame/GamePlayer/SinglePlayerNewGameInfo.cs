/*
 * Holds imported gambit strings for a new single-player game, starting empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SinglePlayerNewGameInfo
{
    public List<string> importedGambits = new List<string>();
}
