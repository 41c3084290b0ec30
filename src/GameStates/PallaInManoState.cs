using UnityEngine;
using UnityEngine.UI;

namespace GameStates
{
    /// <summary>
    /// Ball in hand: the player to move drags his ball on the table, and the camera and the cue
    /// follow it. The first press of Strike (Tira) places it and goes on to WaitingForStrikeState.
    /// </summary>
    public class PallaInManoState : AbstractGameObjectState
    {
        private PoolGameController gameController;

        public PallaInManoState(MonoBehaviour parent) : base(parent)
        {
            gameController = (PoolGameController)parent;
            gameController.isPallaInMano = true;
            gameController.pallaInManoMessage.GetComponent<Canvas>().enabled = true;
            gameController.strikeButton.GetComponentsInChildren<Text>()[0].text = "Posa";
            // Created only for the player who moves on this client, whose controls may still be
            // disabled from the opponent's online turn.
            gameController.strikeButton.GetComponent<Button>().interactable = true;
            gameController.forzaSlider.interactable = true;
            // La palla avversaria torna sul suo acchito.
            gameController.acchitoAvversaria();
        }

        public override void Update()
        {
            GameObject palla = gameController.PallaBianca;
            if (gameController.CurrentPlayer == gameController.PlayerGiallo)
            {
                palla = gameController.PallaGialla;
            }
            Vector3 spostamento = trascinaBiglia(palla);
            gameController.mainCamera.transform.position += spostamento;
            gameController.cue.transform.position += spostamento;
        }
    }
}
