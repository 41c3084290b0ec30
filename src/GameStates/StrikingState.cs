using UnityEngine;

namespace GameStates
{
    /// <summary>
    /// The shot: the striker's ball gets its impulse on creation, then the state waits until
    /// balls, Pallino and pins have stopped and ends the shot once.
    /// </summary>
    public class StrikingState : AbstractGameObjectState
    {
        private PoolGameController gameController;

        /// <summary>
        /// Set when the shot has ended; after a match is over the state stays idle until Tira
        /// starts the next game.
        /// </summary>
        private bool _tiroConcluso;

        public StrikingState(MonoBehaviour parent) : base(parent)
        {
            gameController = (PoolGameController)parent;
            gameController.isStriking = true;
            gameController.cue.GetComponent<Renderer>().enabled = false;
            gameController.colpo.Play();

            GameObject palla = gameController.PallaBianca;
            if (gameController.CurrentPlayer == gameController.PlayerGiallo)
            {
                palla = gameController.PallaGialla;
            }

            // Online, this client's own shot goes to the other seat before the ball moves.
            if (gameController.onlineGameStarted() && gameController.CurrentPlayer == gameController._onlinePlayer_ME)
            {
                OnlineGame.GameInstance.sendTiro(palla.transform.position);
            }

            // Force goes from minForce at 0% to maxForce x maxForceSettingPercentage at 100%.
            Vector3 direzione = gameController.strikeDirection;
            direzione.y = 0f;
            float forza = gameController.minForce +
                (gameController.maxForce * gameController.maxForceSettingPercentage - gameController.minForce) *
                gameController.forzaScelta / 100f;
            palla.GetComponent<Rigidbody>().AddForce(direzione.normalized * forza, ForceMode.Impulse);
        }

        public override void Update()
        {
            if (_tiroConcluso || !tuttiFermi())
            {
                return;
            }
            _tiroConcluso = true;
            gameController.riposizionaBirilli = true;

            if (gameController.modalitaStudioToggle.isOn)
            {
                // Modalita' studio: nessun punto, le tre biglie tornano dove erano state posate.
                fermaIn(gameController.PallaBianca, gameController._previousPositionPallaBianca);
                fermaIn(gameController.PallaGialla, gameController._previousPositionPallaGialla);
                fermaIn(gameController.Pallino, gameController._previousPositionPallino);
            }
            else
            {
                calcolaPunteggio();
                int puntiVittoria = gameController._tipoDiGioco == PoolGameController.TipoDiGioco.CINQUE_BIRILLI ?
                    gameController.puntiVittoria5Birilli : gameController.puntiVittoriaGoriziana;
                if (gameController.PlayerBianco.Points >= puntiVittoria || gameController.PlayerGiallo.Points >= puntiVittoria)
                {
                    gameController.EndMatch();
                }
                else
                {
                    gameController.NextPlayer();
                }
            }

            gameController.puntiValidi = false;
            gameController.primoTocco = true;
            gameController.fallo = true;
            gameController.pallinoToccato = false;
            gameController.pallinoDaTre = false;
            gameController.pallinoDaQuattro = false;
            gameController._tiroIndiretto = false;
            gameController.birilloBianco1GiaAbbattuto = false;
            gameController.birilloBianco2GiaAbbattuto = false;
            gameController.birilloBianco3GiaAbbattuto = false;
            gameController.birilloBianco4GiaAbbattuto = false;
            gameController.birilloBianco5GiaAbbattuto = false;
            gameController.birilloBianco6GiaAbbattuto = false;
            gameController.birilloBianco7GiaAbbattuto = false;
            gameController.birilloBianco8GiaAbbattuto = false;
            gameController.birilloRossoGiaAbbattuto = false;
            gameController.resettaEffetto();
            gameController.isStriking = false;

            if (!gameController.gameOver)
            {
                gameController.currentState = new WaitingForStrikeState(gameController);
            }
        }

        /// <summary>
        /// Five-pin: each white pin 2, the red pin 4 with a white pin and 10 alone. Goriziana:
        /// white pins 1-4 8 each and 5-8 2 each, the red pin 10 with others and 30 alone, and the
        /// total doubled for an indirect shot. Pallino 3 when the opponent's ball touched it, 4 when
        /// the striker's did. A foul gives the total, at least 2 and never doubled, to the opponent.
        /// </summary>
        private void calcolaPunteggio()
        {
            bool goriziana = gameController._tipoDiGioco == PoolGameController.TipoDiGioco.GORIZIANA;
            int valoreInterni = goriziana ? 8 : 2;
            int bianchi = 0;
            int punti = 0;
            bool[] interni = { gameController.birilloBianco1abbattuto(), gameController.birilloBianco2abbattuto(),
                gameController.birilloBianco3abbattuto(), gameController.birilloBianco4abbattuto() };
            bool[] esterni = { gameController.birilloBianco5abbattuto(), gameController.birilloBianco6abbattuto(),
                gameController.birilloBianco7abbattuto(), gameController.birilloBianco8abbattuto() };
            foreach (bool abbattuto in interni)
            {
                if (abbattuto) { bianchi++; punti += valoreInterni; }
            }
            foreach (bool abbattuto in esterni)
            {
                if (abbattuto) { bianchi++; punti += 2; }
            }
            if (gameController.birilloRossoabbattuto())
            {
                if (goriziana)
                    punti += bianchi > 0 ? 10 : 30;
                else
                    punti += bianchi > 0 ? 4 : 10;
            }
            if (gameController.pallinoDaTre)
                punti += 3;
            if (gameController.pallinoDaQuattro)
                punti += 4;

            Player avversario = gameController.CurrentPlayer == gameController.PlayerBianco ?
                gameController.PlayerGiallo : gameController.PlayerBianco;
            if (gameController.puntiValidi)
            {
                if (goriziana && gameController._tiroIndiretto)
                    punti *= 2;
                gameController.CurrentPlayer.Points += punti;
            }
            else
            {
                avversario.Points += punti < 2 ? 2 : punti;
            }
        }

        private bool tuttiFermi()
        {
            GameObject[] corpi = { gameController.PallaBianca, gameController.PallaGialla, gameController.Pallino,
                gameController.BirilloRosso, gameController.BirilloBianco1, gameController.BirilloBianco2,
                gameController.BirilloBianco3, gameController.BirilloBianco4, gameController.BirilloBianco5,
                gameController.BirilloBianco6, gameController.BirilloBianco7, gameController.BirilloBianco8 };
            foreach (GameObject corpo in corpi)
            {
                if (corpo.activeInHierarchy && corpo.GetComponent<Rigidbody>().velocity != Vector3.zero)
                    return false;
            }
            return true;
        }

        private static void fermaIn(GameObject biglia, Vector3 posizione)
        {
            biglia.transform.position = posizione;
            biglia.GetComponent<Rigidbody>().velocity = Vector3.zero;
            biglia.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        }
    }
}
