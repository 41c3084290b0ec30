using UnityEngine;
using UnityEngine.UI;

namespace GameStates
{
    /// <summary>
    /// Study mode: the ball tapped last (_targetModalitaStudio) follows a one-finger drag. The
    /// first press of Strike (Tira) fixes the layout.
    /// </summary>
    public class ModalitaStudioState : AbstractGameObjectState
    {
        private PoolGameController gameController;

        public ModalitaStudioState(MonoBehaviour parent) : base(parent)
        {
            gameController = (PoolGameController)parent;
            gameController._modStudioBigliePosate = false;
            gameController.modStudioMessage.GetComponent<Canvas>().enabled = true;
            gameController.pallaInManoMessage.GetComponent<Canvas>().enabled = false;
            gameController.strikeButton.GetComponentsInChildren<Text>()[0].text = "Posa";
        }

        public override void Update()
        {
            trascinaBiglia(gameController._targetModalitaStudio);
        }
    }
}
