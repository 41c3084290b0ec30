using UnityEngine;
using UnityEngine.UI;

namespace GameStates
{
    /// <summary>
    /// Base of every state. The parent is the PoolGameController that runs it.
    /// </summary>
    public abstract class AbstractGameObjectState : IGameObjectState
    {
        protected MonoBehaviour parent;

        /// <summary>
        /// Table units a dragged ball moves for each pixel of the drag, and how far its centre may
        /// go from the middle of the table while staying inside the cushions.
        /// </summary>
        protected const float UNITA_PER_PIXEL = 0.01f;
        protected const float LIMITE_X = 5.55f;
        protected const float LIMITE_Z = 11.4f;

        public AbstractGameObjectState(MonoBehaviour parent)
        {
            this.parent = parent;
        }

        public virtual void Update()
        {
        }

        public virtual void FixedUpdate()
        {
        }

        /// <summary>
        /// A one-finger drag moves the ball on the table, kept inside the cushions. Returns how
        /// far it moved; zero on frames without a drag.
        /// </summary>
        protected Vector3 trascinaBiglia(GameObject biglia)
        {
            if (biglia == null || Input.touchCount != 1 || Input.GetTouch(0).phase != TouchPhase.Moved)
            {
                return Vector3.zero;
            }
            Vector2 delta = Input.GetTouch(0).deltaPosition;
            Vector3 prima = biglia.transform.position;
            Vector3 dopo = prima + new Vector3(delta.x, 0f, delta.y) * UNITA_PER_PIXEL;
            dopo.x = Mathf.Clamp(dopo.x, -LIMITE_X, LIMITE_X);
            dopo.z = Mathf.Clamp(dopo.z, -LIMITE_Z, LIMITE_Z);
            biglia.transform.position = dopo;
            return dopo - prima;
        }

        /// <summary>
        /// Writes the scoreboard every frame, in every state: white in scorePlayer1 and yellow in
        /// scorePlayer2.
        /// </summary>
        public virtual void LateUpdate()
        {
            PoolGameController gameController = (PoolGameController)parent;
            gameController.scorePlayer1.GetComponentInChildren<Text>().text =
                gameController.PlayerBianco.Name + ": " + gameController.PlayerBianco.Points;
            gameController.scorePlayer2.GetComponentInChildren<Text>().text =
                gameController.PlayerGiallo.Name + ": " + gameController.PlayerGiallo.Points;
        }
    }
}
