/*
 * Drives one object on a table of balls and pins: a player ball (PallaBianca or PallaGialla),
 * Pallino, a pin, or a ghost ball. Start picks the object's role from its name, and all game state
 * is shared through PoolGameController.GameInstance. Between shots, Update draws the current human
 * player's aiming line using recursive ray and sphere casts, places ghost balls at the predicted
 * contacts, and can draw a second path for the other player ball. During a shot, FixedUpdate damps
 * the balls and latches each player ball's velocity just before a contact; OnCollisionExit
 * combines that value with the spin fields to bend rebounds off cushions and balls.
 * OnCollisionEnter records the shot's scoring facts: first contact, indirect shot, Pallino's first
 * toucher, and which pins were touched.
 */
using UnityEngine;

public class SnookerBallController : MonoBehaviour
{
    /// <summary>
    /// Number of segments RayCast has laid on the current player's aiming line. Update sets it to 0
    /// before each redraw and each recursive call raises it, so it also serves as the index of the
    /// newest LineRenderer vertex.
    /// </summary>
    private int _count;
    /// <summary>
    /// Same depth and vertex counter as _count, but for RayCastAvversaria and the other player
    /// ball's predicted path.
    /// </summary>
    private int _countAvversaria;
    /// <summary>
    /// Pallino's position, recorded by OnCollisionEnter when this object touches Pallino during the
    /// ball-in-hand state; OnCollisionExit moves Pallino back here. It holds Vector3.zero until the
    /// first such contact.
    /// </summary>
    private Vector3 posOriginale = Vector3.zero;
    /// <summary>
    /// This ball's velocity as latched in FixedUpdate shortly before a contact. OnCollisionEnter
    /// uses its magnitude for spin transfer, and OnCollisionExit compares the rebound with it and
    /// adds a share of it for follow or draw.
    /// </summary>
    private Vector3 _velocityBeforeCollision;
    /// <summary>
    /// Positions of both player balls at the last aiming-line redraw. Update skips the redraw while
    /// neither ball has moved and the left mouse button is up.
    /// </summary>
    private Vector3 previousPositionPallaBianca = Vector3.zero;
    private Vector3 previousPositionPallaGialla = Vector3.zero;
    /// <summary>
    /// Cushion exits of this ball during the current shot. At 3 or more, both collision handlers
    /// force conservFactor to 0.
    /// </summary>
    private int _nrDiRimbalzi;

    /// <summary>
    /// Role flags, set once in Start by exact, case-sensitive name match. The names are distinct,
    /// so at most one flag is true; on an object with any other name, such as a ghost, all stay
    /// false.
    /// </summary>
    private bool _sonoPallaBianca;
    private bool _sonoPallaGialla;
    private bool _sonoPallino;
    private bool _sonoBirilloRosso;
    private bool _sonoBirilloBianco1;
    private bool _sonoBirilloBianco2;
    private bool _sonoBirilloBianco3;
    private bool _sonoBirilloBianco4;
    private bool _sonoBirilloBianco5;
    private bool _sonoBirilloBianco6;
    private bool _sonoBirilloBianco7;
    private bool _sonoBirilloBianco8;

    /// <summary>
    /// Latch: set once the pre-impact velocity is stored, cleared on separation from a cushion or
    /// ball and between shots.
    /// </summary>
    private bool _velocityBeforeCollisionSet;

    private void Start()
    {
        // The names must match the scene objects exactly; a renamed object silently loses its role
        // and every handler below treats it as having none.
        _sonoPallaBianca = gameObject.name == "PallaBianca";
        _sonoPallaGialla = gameObject.name == "PallaGialla";
        _sonoPallino = gameObject.name == "Pallino";
        _sonoBirilloRosso = gameObject.name == "birilloRosso";
        _sonoBirilloBianco1 = gameObject.name == "birilloBianco1";
        _sonoBirilloBianco2 = gameObject.name == "birilloBianco2";
        _sonoBirilloBianco3 = gameObject.name == "birilloBianco3";
        _sonoBirilloBianco4 = gameObject.name == "birilloBianco4";
        _sonoBirilloBianco5 = gameObject.name == "birilloBianco5";
        _sonoBirilloBianco6 = gameObject.name == "birilloBianco6";
        _sonoBirilloBianco7 = gameObject.name == "birilloBianco7";
        _sonoBirilloBianco8 = gameObject.name == "birilloBianco8";

        // Only the two player balls and Pallino get a raised sleep threshold; pins keep their
        // Rigidbody default. The line below assumes these three balls carry a Rigidbody.
        if(!_sonoPallaBianca && ! _sonoPallaGialla && !_sonoPallino) return;

        // At 0.5 the physics engine lets a nearly still ball fall asleep much sooner than at the
        // default, which cuts the long slow tail of a roll.
        GetComponent<Rigidbody>().sleepThreshold = 0.5f;
    }

    private void FixedUpdate()
    {
        // Runs only on the three balls, on every physics step, whether or not a shot is in play.
        if (!_sonoPallaBianca && !_sonoPallaGialla && !_sonoPallino) return;

        Rigidbody r = GetComponent<Rigidbody>();
        // Below 0.08 units/s the ball is stopped outright, so it comes to a definite rest instead
        // of creeping; for example, a speed of 0.07 becomes 0 in a single step.
        if (r.velocity.magnitude < 0.08)
        {
            r.velocity = Vector3.zero;
        }
        // Upward motion is cut to 30 % on each step (1.0 becomes 0.3, then 0.09), which keeps the
        // balls on the table. Downward motion is left to gravity.
        if (r.velocity.y > 0)
        {
            Vector3 tmp = r.velocity;
            tmp.y *= 0.3f;
            r.velocity = tmp;
        }

        // Everything below runs only while a shot is in motion.
        if (PoolGameController.GameInstance.isStriking == false)
            return;

        if (_sonoBirilloBianco1 || _sonoBirilloBianco2 || _sonoBirilloBianco3 || _sonoBirilloBianco4 || _sonoBirilloBianco5 || _sonoBirilloBianco6 || _sonoBirilloBianco7 || _sonoBirilloBianco8 || _sonoBirilloRosso)
            return;

        if (_sonoPallino || gameObject == PoolGameController.GameInstance.GhostPallaBianca || gameObject == PoolGameController.GameInstance.GhostPallaBianca2 || gameObject == PoolGameController.GameInstance.GhostPallaGialla || gameObject == PoolGameController.GameInstance.GhostPallaGialla2)
            return;

        // During a shot the aiming line and all four ghost balls are hidden; Update turns the line
        // back on once isStriking is false. The ball needs a LineRenderer for this call.
        GetComponent<LineRenderer>().enabled = false;
        PoolGameController.GameInstance.GhostPallaBianca.SetActive(false);
        PoolGameController.GameInstance.GhostPallaBianca2.SetActive(false);
        PoolGameController.GameInstance.GhostPallaGialla.SetActive(false);
        PoolGameController.GameInstance.GhostPallaGialla2.SetActive(false);

        if (_sonoPallaBianca || _sonoPallaGialla)
        {
            Vector3 posPalla = transform.position;
            Vector3 velocitafinale = GetComponent<Rigidbody>().velocity * 2;
            RaycastHit _raycastHit;

            // The look-ahead ray is twice the velocity, the distance covered in two seconds: at 3
            // units/s it checks 6 units ahead. The first time something lies in that range, the
            // velocity is latched as the pre-impact value for OnCollisionExit. The latch reopens
            // after separating from a cushion or ball, and between shots.
            if (_velocityBeforeCollisionSet == false && Physics.Raycast(posPalla, velocitafinale, out _raycastHit, velocitafinale.magnitude))
            {
                // The value is latched once per approach. If a ball comes at two objects in quick
                // succession, it keeps the velocity seen before the first one until
                // OnCollisionExit or Update reopens the latch.
                _velocityBeforeCollisionSet = true;
                _velocityBeforeCollision = GetComponent<Rigidbody>().velocity;
            }

        }
    }

    /// <summary>
    /// True when any pin is already down this shot. In five-pin (cinque birilli) only
    /// birilloBianco1–4 and the red pin count; otherwise all eight white pins and the red one count.
    /// </summary>
    bool birilliGiaAbbattuti()
    {
        bool giaAbbattuto = false;
        if (PoolGameController.GameInstance._tipoDiGioco == PoolGameController.TipoDiGioco.CINQUE_BIRILLI)
        {
            if (PoolGameController.GameInstance.birilloBianco1GiaAbbattuto || PoolGameController.GameInstance.birilloBianco2GiaAbbattuto || PoolGameController.GameInstance.birilloBianco3GiaAbbattuto || PoolGameController.GameInstance.birilloBianco4GiaAbbattuto || PoolGameController.GameInstance.birilloRossoGiaAbbattuto)
            {
                giaAbbattuto = true;
            }
        }
        else
        {
            if (PoolGameController.GameInstance.birilloBianco1GiaAbbattuto || PoolGameController.GameInstance.birilloBianco2GiaAbbattuto || PoolGameController.GameInstance.birilloBianco3GiaAbbattuto || PoolGameController.GameInstance.birilloBianco4GiaAbbattuto || PoolGameController.GameInstance.birilloBianco5GiaAbbattuto || PoolGameController.GameInstance.birilloBianco6GiaAbbattuto || PoolGameController.GameInstance.birilloBianco7GiaAbbattuto || PoolGameController.GameInstance.birilloBianco8GiaAbbattuto || PoolGameController.GameInstance.birilloRossoGiaAbbattuto)
            {
                giaAbbattuto = true;
            }
        }
        // Used by OnCollisionEnter: a true result blocks both the indirect-shot flag and the
        // valid-points flag on the first ball-to-ball contact.
        return giaAbbattuto;
    }

    private void OnCollisionExit(Collision collision)
    {
        // In the ball-in-hand state no spin is applied. The only job is to keep Pallino from being
        // pushed: when a player ball separates from it, Pallino goes back to the spot recorded on
        // contact, and the ball moves 2 units along its own local forward axis (Translate defaults
        // to local space) to clear it.
        if (PoolGameController.GameInstance.currentState.GetType() == typeof(GameStates.PallaInManoState))
        {
            if (collision.gameObject == PoolGameController.GameInstance.Pallino)
            {
                if (_sonoPallaBianca || _sonoPallaGialla)
                {
                    collision.gameObject.transform.position = posOriginale;
                    transform.Translate(0, 0, 2);
                }
            }
            return;
        }

        // Cushions are recognised by these four object names; any other contact skips the spin
        // handling.
        if (collision.gameObject.name == "spondacorta1" || collision.gameObject.name == "spondacorta2" || collision.gameObject.name == "spondalunga1" || collision.gameObject.name == "spondalunga2")
        {
            // Side spin for this rebound. It stays 0 unless one of the two player-ball cases below
            // picks a value.
            float spinPunto = 0f;
            // Follow or draw belongs to the shooter's ball alone.
            float spinPuntoY = 0f;

            // The shooter's ball takes spinX and spinY. The other player ball takes only
            // spinXavversaria, which OnCollisionEnter hands over on ball contact. Pallino and pins
            // match neither case and keep both values at 0.
            if (_sonoPallaBianca && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco || _sonoPallaGialla && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
            {
                spinPunto = PoolGameController.GameInstance.spinX;
                spinPuntoY = PoolGameController.GameInstance.spinY;
            }
            if (_sonoPallaBianca && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo || _sonoPallaGialla && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco)
            {
                spinPunto = PoolGameController.GameInstance.spinXavversaria;
            }

            if (_sonoPallaBianca || _sonoPallaGialla)
            {
                // Counts cushion exits since Update last reset it between shots. From the third one
                // on, no side spin is applied or transferred.
                _nrDiRimbalzi++;
                // Reopens the pre-impact latch so FixedUpdate can store a fresh value for the next
                // contact; the current value is still used below.
                _velocityBeforeCollisionSet = false;
                Vector3 velocita = GetComponent<Rigidbody>().velocity;
                // Angle between the outgoing velocity and the latched incoming one, from 0 to 180
                // degrees: 180 for a straight rebound, smaller for a glancing one.
                float angolo = Vector3.Angle(velocita, _velocityBeforeCollision);
                float SpinPuntoAttuale = spinPunto;
                bool invertito = false;
                bool sameSign = false;
                //Sono nel senso verticale
                if (Mathf.Sign(velocita.z) == Mathf.Sign(_velocityBeforeCollision.z))
                {
                    if (velocita.z < _velocityBeforeCollision.z)
                    {
                        if (velocita.x < _velocityBeforeCollision.x)
                        {
                            if (SpinPuntoAttuale < 0f)
                            {
                                invertito = true;
                            }
                            else
                            {
                                sameSign = true;
                            }

                        }
                        else if (SpinPuntoAttuale > 0f)
                        {
                            invertito = true;
                        }
                        else
                        {
                            sameSign = true;
                        }

                    }
                    else if (velocita.x < _velocityBeforeCollision.x)
                    {
                        if (SpinPuntoAttuale > 0f)
                        {
                            invertito = true;
                        }
                        else
                        {
                            sameSign = true;
                        }

                    }
                    else if (SpinPuntoAttuale < 0f)
                    {
                        invertito = true;
                    }
                    else
                    {
                        sameSign = true;
                    }
                }
                //Sono nel senso orizzontale
                if (Mathf.Sign(velocita.x) == Mathf.Sign(_velocityBeforeCollision.x))
                {

                    if (velocita.x < _velocityBeforeCollision.x)
                    {
                        if (velocita.z < _velocityBeforeCollision.z)
                        {
                            if (SpinPuntoAttuale > 0f)
                            {
                                invertito = true;
                            }
                            else
                            {
                                sameSign = true;
                            }

                        }
                        else if (SpinPuntoAttuale < 0f)
                        {
                            invertito = true;
                        }
                        else
                        {
                            sameSign = true;
                        }

                    }
                    else if (velocita.z < _velocityBeforeCollision.z)
                    {
                        if (SpinPuntoAttuale < 0f)
                        {
                            invertito = true;
                        }
                        else
                        {
                            sameSign = true;
                        }

                    }
                    else if (SpinPuntoAttuale > 0f)
                    {
                        invertito = true;
                    }
                    else
                    {
                        sameSign = true;
                    }
                }
                // Speed factor when sameSign is false (spin opposing, or neither block ran): 0.65
                // + 10/(200 − angolo) gives 0.70 at 0 degrees, about 0.74 at 90 and 1.15 at 180.
                // The denominator stays between 20 and 200. When sameSign is true, the speed is
                // kept unchanged (factor 1).
                float riduzioneVelocita = 0.65f + 10f / (200 - angolo);
                if (sameSign)
                    riduzioneVelocita = 1f;
                // Cx sets how fast the spin factor falls as speed rises; the sameSign case doubles
                // it.
                float Cx = 0.005f;
                if (sameSign)
                    Cx = 0.01f;
                // conservFactor = 4 / (4 + Cx·|v|³). It is 1 at rest and falls with speed: at |v|
                // = 4 it is 4/4.32 ≈ 0.93 with Cx 0.005, or 4/4.64 ≈ 0.86 with Cx 0.01. It scales
                // the side spin applied to this rebound and sets how much of the shared spin is
                // removed below.
                float conservFactor = (4 / (4 + Cx * Mathf.Pow(velocita.magnitude, 3)));

                if (_nrDiRimbalzi >= 3)
                {
                    conservFactor = 0;
                }
                // spinPunto is a local copy, so this scaling affects only the deflection applied
                // on this rebound.
                spinPunto *= conservFactor;
                // Follow or draw: half of spinPuntoY times the incoming velocity is added. For
                // example, spinY 0.6 with incoming (4,0,0) adds (1.2,0,0), pushing onward, while a
                // negative spinY pulls back. For the other player ball spinPuntoY is 0, so only
                // the speed factor applies.
                velocita = riduzioneVelocita * velocita + _velocityBeforeCollision * spinPuntoY / 2;
                GetComponent<Rigidbody>().velocity = velocita;
                Vector3 tmp = GetComponent<Rigidbody>().velocity;

                // When x kept its sign, side spin bends x by sign(z)·(2|v| + |x|)/(1 +
                // |x|)·spinPunto. For example, |v| 4, x 1, positive z and spinPunto 0.1 give (8 +
                // 1)/2·0.1 = 0.45 added to x.
                if (Mathf.Sign(velocita.x) == Mathf.Sign(_velocityBeforeCollision.x))
                {
                    tmp.x = tmp.x + Mathf.Sign(tmp.z) * ((2 * velocita.magnitude + Mathf.Abs(tmp.x)) / (1 + Mathf.Abs(tmp.x))) * spinPunto;
                    if (_sonoPallaBianca && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco || _sonoPallaGialla && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
                    {
                        // spinX -= spinX·conservFactor leaves spinX·(1 − conservFactor): with a
                        // factor of 0.93, a spinX of 0.5 drops to 0.035. At factor 0 it stays
                        // unchanged. If both axis blocks run, this reduction is applied twice.
                        PoolGameController.GameInstance.spinX -= PoolGameController.GameInstance.spinX * conservFactor;
                    }
                    if (_sonoPallaBianca && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo || _sonoPallaGialla && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco)
                    {
                        PoolGameController.GameInstance.spinXavversaria -= PoolGameController.GameInstance.spinXavversaria * conservFactor;
                    }

                }
                // Mirror step for when z kept its sign: the z shift is −sign(x)·(2|v| + |z|)/(1 +
                // |z|)·spinPunto, with the same reduction of the shared spin.
                if (Mathf.Sign(velocita.z) == Mathf.Sign(_velocityBeforeCollision.z))
                {
                    tmp.z = tmp.z - Mathf.Sign(tmp.x) * ((2 * velocita.magnitude + Mathf.Abs(tmp.z)) / (1 + Mathf.Abs(tmp.z))) * spinPunto;
                    if (_sonoPallaBianca && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco || _sonoPallaGialla && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
                    {
                        PoolGameController.GameInstance.spinX -= PoolGameController.GameInstance.spinX * conservFactor;
                    }
                    if (_sonoPallaBianca && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo || _sonoPallaGialla && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco)
                    {
                        PoolGameController.GameInstance.spinXavversaria -= PoolGameController.GameInstance.spinXavversaria * conservFactor;
                    }
                }
                // Spin only turns the rebound; it does not add speed. tmp is rescaled to the speed
                // computed before the spin shift, so (3,0,4) bent to (3.45,0,4) is set back to
                // length 5. A zero tmp stays zero.
                tmp = tmp.normalized * velocita.magnitude;
                GetComponent<Rigidbody>().velocity = tmp;
                // Each cushion of the shooter's ball keeps a third of spinY: 0.6, then 0.2, then about 0.067.
                if (spinPuntoY != 0f)
                    PoolGameController.GameInstance.spinY = spinPuntoY / 3;
            }
        }
        // When the shooter's ball leaves another ball or Pallino, it gets its follow or draw, and
        // spinY then drops to a third. Leaving a pin does nothing here.
        if (collision.gameObject == PoolGameController.GameInstance.PallaGialla || collision.gameObject == PoolGameController.GameInstance.PallaBianca || collision.gameObject == PoolGameController.GameInstance.Pallino)
        {
            if (_sonoPallaBianca && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco || _sonoPallaGialla && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
            {
                // Reopens the latch for the next approach.
                _velocityBeforeCollisionSet = false;
                Vector3 velocitafinale = GetComponent<Rigidbody>().velocity;
                // Example: spinY -0.6 with incoming (0,0,5) adds (0,0,-1.5) to the outgoing
                // velocity, pulling the ball back along its line of approach.
                velocitafinale = velocitafinale + _velocityBeforeCollision * PoolGameController.GameInstance.spinY / 2;
                GetComponent<Rigidbody>().velocity = velocitafinale;
                PoolGameController.GameInstance.spinY = PoolGameController.GameInstance.spinY / 3;
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Contacts with the object named piano are ignored entirely.
        if (collision.gameObject.name == "piano")
        {
            return;
        }

        // In the ball-in-hand state, only Pallino's position is recorded, for OnCollisionExit to
        // restore, and no scoring runs. Each object records its own copy, but only the player
        // balls use it on exit.
        if (PoolGameController.GameInstance.currentState.GetType() == typeof(GameStates.PallaInManoState))
        {
            if (collision.gameObject == PoolGameController.GameInstance.Pallino)
            {
                posOriginale = collision.gameObject.transform.position;
            }
            return;
        }

        // Side-spin transfer: when the shooter's ball touches the other player ball,
        // spinXavversaria becomes spinX·(1 − conservFactor) with its sign flipped. Here
        // conservFactor comes from this ball's latched speed with Cx 0.005. Example: spinX 0.5 and
        // latched |v| 4 give a factor of about 0.93, so spinXavversaria is about −0.037. spinX
        // itself is not changed here.
        if (_sonoPallaBianca && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco || _sonoPallaGialla && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
            if (collision.gameObject.name == "PallaGialla" || collision.gameObject.name == "PallaBianca")
            {
                Vector3 velocitafinale = GetComponent<Rigidbody>().velocity;
                float conservFactor = (4 / (4 + 0.005f * Mathf.Pow(_velocityBeforeCollision.magnitude, 3)));

                if (_nrDiRimbalzi >= 3)
                {
                    conservFactor = 0;
                }
                PoolGameController.GameInstance.spinXavversaria= -(PoolGameController.GameInstance.spinX - (PoolGameController.GameInstance.spinX) * conservFactor);
            }

        // Both objects in a contact between two of the three balls run this, so hitBall.Play is
        // called twice for one contact. Pins make no sound here.
        if (_sonoPallaGialla || _sonoPallaBianca || _sonoPallino)
        {
            if (collision.gameObject == PoolGameController.GameInstance.PallaGialla || collision.gameObject == PoolGameController.GameInstance.PallaBianca || collision.gameObject == PoolGameController.GameInstance.Pallino)
            {
                PoolGameController.GameInstance.hitBall.Play();
            }
        }

        // If the shooter's ball touches a cushion while primoTocco is still set, with no pin down
        // and Pallino untouched, the shot is marked as indirect. primoTocco is cleared below, in
        // the other player ball's handler.
        if (_sonoPallaBianca && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco || _sonoPallaGialla && PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
        {
            if (collision.gameObject.name == "spondacorta1" || collision.gameObject.name == "spondacorta2" || collision.gameObject.name == "spondalunga1" || collision.gameObject.name == "spondalunga2")
            {
                if (PoolGameController.GameInstance.primoTocco == true && birilliGiaAbbattuti() == false && PoolGameController.GameInstance.pallinoToccato == false)
                    PoolGameController.GameInstance._tiroIndiretto = true;
            }
        }

        // Scoring for white's turn; the yellow branch mirrors it with the colours swapped. Each
        // rule runs in the script that sees the contact: the first ball-to-ball contact from the
        // other player ball, Pallino's first toucher from Pallino, and pins from whatever touches
        // them.
        if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco)
        {
            // First contact between the two player balls in this shot. primoTocco is cleared
            // either way, but points count and the foul is lifted only if no pin is down and
            // Pallino has not been touched.
            if (_sonoPallaGialla && collision.gameObject == PoolGameController.GameInstance.PallaBianca && PoolGameController.GameInstance.primoTocco == true)
            {
                PoolGameController.GameInstance.primoTocco = false;

                if (birilliGiaAbbattuti() == false && PoolGameController.GameInstance.pallinoToccato == false)
                {
                    PoolGameController.GameInstance.puntiValidi = true;
                    PoolGameController.GameInstance.fallo = false;
                }
            }
            // Only Pallino's first toucher counts: the shooter's ball sets pallinoDaQuattro and
            // the other player ball sets pallinoDaTre. Later touches are ignored through
            // pallinoToccato.
            if (_sonoPallino && PoolGameController.GameInstance.pallinoToccato == false)
            {
                if (collision.gameObject == PoolGameController.GameInstance.PallaBianca)
                {
                    PoolGameController.GameInstance.pallinoToccato = true;
                    PoolGameController.GameInstance.pallinoDaQuattro = true;
                }
                if (collision.gameObject == PoolGameController.GameInstance.PallaGialla)
                {
                    PoolGameController.GameInstance.pallinoToccato = true;
                    PoolGameController.GameInstance.pallinoDaTre = true;
                }
            }

            // A white pin touched during a shot by any object running this script (a player ball,
            // Pallino or another pin) is marked as down on that first touch.
            if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco1 || collision.gameObject == PoolGameController.GameInstance.BirilloBianco2 || collision.gameObject == PoolGameController.GameInstance.BirilloBianco3 || collision.gameObject == PoolGameController.GameInstance.BirilloBianco4 || collision.gameObject == PoolGameController.GameInstance.BirilloBianco5 || collision.gameObject == PoolGameController.GameInstance.BirilloBianco6 || collision.gameObject == PoolGameController.GameInstance.BirilloBianco7 || collision.gameObject == PoolGameController.GameInstance.BirilloBianco8)
            {
                // Outside a shot, pin contacts are ignored, so moving balls while setting up never
                // marks a pin. This return ends the whole handler.
                if (PoolGameController.GameInstance.isStriking == false)
                    return;

                // A pin that is already marked returns at once, so a second touch neither marks it
                // again nor clears puntiValidi again.
                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco1 && PoolGameController.GameInstance.birilloBianco1GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco2 && PoolGameController.GameInstance.birilloBianco2GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco3 && PoolGameController.GameInstance.birilloBianco3GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco4 && PoolGameController.GameInstance.birilloBianco4GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco5 && PoolGameController.GameInstance.birilloBianco5GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco6 && PoolGameController.GameInstance.birilloBianco6GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco7 && PoolGameController.GameInstance.birilloBianco7GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco8 && PoolGameController.GameInstance.birilloBianco8GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco1)
                {
                    PoolGameController.GameInstance.birilloBianco1GiaAbbattuto = true;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco2)
                {
                    PoolGameController.GameInstance.birilloBianco2GiaAbbattuto = true;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco3)
                {
                    PoolGameController.GameInstance.birilloBianco3GiaAbbattuto = true;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco4)
                {
                    PoolGameController.GameInstance.birilloBianco4GiaAbbattuto = true;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco5)
                {
                    PoolGameController.GameInstance.birilloBianco5GiaAbbattuto = true;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco6)
                {
                    PoolGameController.GameInstance.birilloBianco6GiaAbbattuto = true;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco7)
                {
                    PoolGameController.GameInstance.birilloBianco7GiaAbbattuto = true;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco8)
                {
                    PoolGameController.GameInstance.birilloBianco8GiaAbbattuto = true;
                }

                // Only the shooter's own ball touching a pin cancels this shot's points. A pin hit
                // by the other ball, Pallino or another pin is marked but leaves puntiValidi as it
                // was.
                if (_sonoPallaBianca)
                {
                    PoolGameController.GameInstance.puntiValidi = false;
                }
            }
            // The red pin has no already-marked check: every touch during a shot sets its flag
            // again and, when it comes from the shooter's ball, clears puntiValidi.
            if (collision.gameObject == PoolGameController.GameInstance.BirilloRosso)
            {
                if (PoolGameController.GameInstance.isStriking == false)
                    return;

                PoolGameController.GameInstance.birilloRossoGiaAbbattuto = true;

                if (_sonoPallaBianca)
                {
                    PoolGameController.GameInstance.puntiValidi = false;
                }
            }
        }
        else if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
        {
            // Yellow's turn: here the white ball's handler sees the first contact with the
            // shooter's ball.
            if (_sonoPallaBianca && collision.gameObject == PoolGameController.GameInstance.PallaGialla && PoolGameController.GameInstance.primoTocco == true)
            {
                PoolGameController.GameInstance.primoTocco = false;

                if (birilliGiaAbbattuti() == false && PoolGameController.GameInstance.pallinoToccato == false)
                {
                    PoolGameController.GameInstance.puntiValidi = true;
                    PoolGameController.GameInstance.fallo = false;
                }
            }
            // Roles swap on yellow's turn: a touch from the white ball now gives pallinoDaTre and
            // one from the yellow ball gives pallinoDaQuattro.
            if (_sonoPallino && PoolGameController.GameInstance.pallinoToccato == false)
            {
                if (collision.gameObject == PoolGameController.GameInstance.PallaBianca)
                {
                    PoolGameController.GameInstance.pallinoToccato = true;
                    PoolGameController.GameInstance.pallinoDaTre = true;
                }
                if (collision.gameObject == PoolGameController.GameInstance.PallaGialla)
                {
                    PoolGameController.GameInstance.pallinoToccato = true;
                    PoolGameController.GameInstance.pallinoDaQuattro = true;
                }
            }

            if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco1 || collision.gameObject == PoolGameController.GameInstance.BirilloBianco2 || collision.gameObject == PoolGameController.GameInstance.BirilloBianco3 || collision.gameObject == PoolGameController.GameInstance.BirilloBianco4 || collision.gameObject == PoolGameController.GameInstance.BirilloBianco5 || collision.gameObject == PoolGameController.GameInstance.BirilloBianco6 || collision.gameObject == PoolGameController.GameInstance.BirilloBianco7 || collision.gameObject == PoolGameController.GameInstance.BirilloBianco8)
            {
                if (PoolGameController.GameInstance.isStriking == false)
                    return;

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco1 && PoolGameController.GameInstance.birilloBianco1GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco2 && PoolGameController.GameInstance.birilloBianco2GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco3 && PoolGameController.GameInstance.birilloBianco3GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco4 && PoolGameController.GameInstance.birilloBianco4GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco5 && PoolGameController.GameInstance.birilloBianco5GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco6 && PoolGameController.GameInstance.birilloBianco6GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco7 && PoolGameController.GameInstance.birilloBianco7GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco8 && PoolGameController.GameInstance.birilloBianco8GiaAbbattuto == true)
                {
                    return;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco1)
                {
                    PoolGameController.GameInstance.birilloBianco1GiaAbbattuto = true;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco2)
                {
                    PoolGameController.GameInstance.birilloBianco2GiaAbbattuto = true;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco3)
                {
                    PoolGameController.GameInstance.birilloBianco3GiaAbbattuto = true;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco4)
                {
                    PoolGameController.GameInstance.birilloBianco4GiaAbbattuto = true;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco5)
                {
                    PoolGameController.GameInstance.birilloBianco5GiaAbbattuto = true;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco6)
                {
                    PoolGameController.GameInstance.birilloBianco6GiaAbbattuto = true;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco7)
                {
                    PoolGameController.GameInstance.birilloBianco7GiaAbbattuto = true;
                }

                if (collision.gameObject == PoolGameController.GameInstance.BirilloBianco8)
                {
                    PoolGameController.GameInstance.birilloBianco8GiaAbbattuto = true;
                }

                // Same pin rules as on white's turn, except that only the yellow ball's own touch
                // clears puntiValidi.
                if (_sonoPallaGialla)
                {
                    PoolGameController.GameInstance.puntiValidi = false;
                }
            }
            if (collision.gameObject == PoolGameController.GameInstance.BirilloRosso)
            {
                if (PoolGameController.GameInstance.isStriking == false)
                    return;

                PoolGameController.GameInstance.birilloRossoGiaAbbattuto = true;

                if (_sonoPallaGialla)
                {
                    PoolGameController.GameInstance.puntiValidi = false;
                }
            }
        }
    }

    private void OnMouseDown()
    {
        // Clicking any object that has this script and a collider makes it _targetModalitaStudio
        // while modalitaStudioToggle is on; with the toggle off, any click clears the target.
        if (PoolGameController.GameInstance.modalitaStudioToggle.isOn)
        {
            PoolGameController.GameInstance._targetModalitaStudio = gameObject;
        }
        else
        {
            PoolGameController.GameInstance._targetModalitaStudio = null;
        }
    }

    /// <summary>
    /// Centre of a cast sphere or capsule at the moment of contact: origin plus the normalised
    /// direction times the hit distance. For example, origin (0,0,0), direction (0,0,3) and
    /// distance 2 give (0,0,2). The direction's length is ignored, and a zero direction returns the
    /// origin.
    /// </summary>
    public static Vector3 SphereOrCapsuleCastCenterOnCollision(Vector3 origin, Vector3 directionCast, float hitInfoDistance)
    {
        return origin + directionCast.normalized * hitInfoDistance;
    }

    /// <summary>
    /// Extends the other player ball's predicted path on the given LineRenderer, one segment per
    /// call, with _countAvversaria as depth and vertex index. RayCast calls it with the line
    /// holding one vertex at that ball's centre. Segment 0 runs from that ball to its first
    /// contact, segment 1 from the first ghost to the next contact, and then a 2.5-unit stub ends
    /// the line. Returns true if it recursed and false where it stopped.
    /// </summary>
    bool RayCastAvversaria(Ray ray, LineRenderer line)
    {
        int MaxReflectionCount = 2;
        float MaxRayDistance = 20;
        float stickDist = 2.5f;

        RaycastHit hit;

        // The plain ray, up to 20 units, supplies the surface normal for the reflection and the
        // point the ghost faces; the sphere cast supplies the distance to contact. Only depths 0
        // and 1 pass this test.
        if (Physics.Raycast(ray, out hit, MaxRayDistance) && _countAvversaria <= MaxReflectionCount - 1)
        {
            RaycastHit _raycastHit;
            GameObject _currentGhostBall;
            GameObject _currentGhostBall2;
            GameObject _nextPlayerGhostBall;
            GameObject _nextPlayerGhostBall2;

            // Ghost roles follow the current player; this method moves only the other player's two
            // ghosts.
            _currentGhostBall = PoolGameController.GameInstance.GhostPallaBianca;
            _currentGhostBall2 = PoolGameController.GameInstance.GhostPallaBianca2;
            _nextPlayerGhostBall = PoolGameController.GameInstance.GhostPallaGialla;
            _nextPlayerGhostBall2 = PoolGameController.GameInstance.GhostPallaGialla2;

            if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
            {
                _currentGhostBall = PoolGameController.GameInstance.GhostPallaGialla;
                _currentGhostBall2 = PoolGameController.GameInstance.GhostPallaGialla2;
                _nextPlayerGhostBall = PoolGameController.GameInstance.GhostPallaBianca;
                _nextPlayerGhostBall2 = PoolGameController.GameInstance.GhostPallaBianca2;
            }
            
            if (_countAvversaria == 0)
            {
                _nextPlayerGhostBall.SetActive(true);
                // Casts a 0.25-radius sphere from the other player ball's centre, up to 40 units.
                Vector3 origine = PoolGameController.GameInstance.PallaGialla.transform.position;
                if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
                    origine = PoolGameController.GameInstance.PallaBianca.transform.position;
                if (Physics.SphereCast(origine, 0.25f, ray.direction, out _raycastHit, 40))
                {

                    if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco)
                        _nextPlayerGhostBall.transform.position = PoolGameController.GameInstance.PallaGialla.transform.position;
                    else
                        _nextPlayerGhostBall.transform.position = PoolGameController.GameInstance.PallaBianca.transform.position;

                    // The ghost starts at that ball, turns to face the ray's hit point and moves
                    // forward by the sphere-cast distance, ending about where the ball's centre
                    // will be at contact.
                    _nextPlayerGhostBall.transform.LookAt(hit.point);
                    _nextPlayerGhostBall.transform.Translate(Vector3.forward * _raycastHit.distance);

                    Vector3 lineEnd = SphereOrCapsuleCastCenterOnCollision(PoolGameController.GameInstance.PallaGialla.transform.position, ray.direction, _raycastHit.distance);
                    if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
                        lineEnd = SphereOrCapsuleCastCenterOnCollision(PoolGameController.GameInstance.PallaBianca.transform.position, ray.direction, _raycastHit.distance);

                    _countAvversaria++;
                    // The next leg starts from the contact centre and follows the ray's direction
                    // reflected off the surface the plain ray hit.
                    Vector3 direction = Vector3.Reflect(ray.direction, hit.normal);
                    // The line grows to _countAvversaria + 1 points, with the contact as the new
                    // last point; after depth 0 it has 2 points.
                    line.SetVertexCount(_countAvversaria + 1);
                    line.SetPosition(_countAvversaria, lineEnd);
                    RayCastAvversaria(new Ray(lineEnd, direction), line);
                    return true;
                }
            }
            else if (_countAvversaria == 1)
            {
                Vector3 origine = _nextPlayerGhostBall.transform.position;
                if (Physics.SphereCast(origine, 0.25f, ray.direction, out _raycastHit, 40))
                {
                    _nextPlayerGhostBall2.SetActive(true);
                    _nextPlayerGhostBall2.transform.position = _nextPlayerGhostBall.transform.position;


                    _nextPlayerGhostBall2.transform.LookAt(hit.point);
                    _nextPlayerGhostBall2.transform.Translate(Vector3.forward * _raycastHit.distance);

                    Vector3 lineEnd = SphereOrCapsuleCastCenterOnCollision(_nextPlayerGhostBall.transform.position, ray.direction, _raycastHit.distance);
                    _countAvversaria++;
                    Vector3 direction = Vector3.Reflect(ray.direction, hit.normal);
                    line.SetVertexCount(_countAvversaria + 1);
                    line.SetPosition(_countAvversaria, lineEnd);

                    // At depth 1 the path stops at Pallino, the red pin or pins 1 to 4, with no
                    // stub; any other hit lets it continue.
                    if (_raycastHit.collider.name == "Pallino" || _raycastHit.collider.name == "birilloRosso" || _raycastHit.collider.name == "birilloBianco1" || _raycastHit.collider.name == "birilloBianco2" || _raycastHit.collider.name == "birilloBianco3" || _raycastHit.collider.name == "birilloBianco4")
                    {
                        return false;
                    }

                    RayCastAvversaria(new Ray(lineEnd, direction), line);
                    return true;
                }
            }
            else
            {
                _countAvversaria++;
                Vector3 direction = Vector3.Reflect(ray.direction, hit.normal);
                line.SetVertexCount(_countAvversaria + 1);
                line.SetPosition(_countAvversaria, hit.point);
                RayCastAvversaria(new Ray(hit.point, direction), line);
                return true;
            }
        }

        // Reached when the plain ray hits nothing within range, a sphere cast misses, or depth
        // reaches 2. One more point is added 2.5 units along the current ray, so after two
        // segments the line ends with 4 points.
        line.SetVertexCount(_countAvversaria + 2);
        line.SetPosition(_countAvversaria + 1, ray.GetPoint(stickDist));
        return false;

    }

    /// <summary>
    /// Builds the current player's aiming line from this ball, one segment per recursive call, with
    /// _count as depth and vertex index; Update resets _count and seeds vertex 0 at the ball. Depth
    /// 0 shows the first ghost where this ball first touches something and may start the other
    /// ball's path. Depth 1 shows the second ghost after one reflection. The ray range is 50 and
    /// the final stub 5 units. Returns true if it recursed and false where it stopped.
    /// </summary>
    bool RayCast(Ray ray, LineRenderer line)
    {
        int MaxReflectionCount = 2;
        float MaxRayDistance = 50;
        float stickDist = 5f;
        
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, MaxRayDistance) && _count <= MaxReflectionCount - 1)
        {
            RaycastHit _raycastHit;

            GameObject _currentGhostBall;
            GameObject _currentGhostBall2;
            GameObject _nextPlayerGhostBall;
            GameObject _nextPlayerGhostBall2;

            _currentGhostBall = PoolGameController.GameInstance.GhostPallaBianca;
            _currentGhostBall2 = PoolGameController.GameInstance.GhostPallaBianca2;
            _nextPlayerGhostBall = PoolGameController.GameInstance.GhostPallaGialla;
            _nextPlayerGhostBall2 = PoolGameController.GameInstance.GhostPallaGialla2;

            if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
            {
                _currentGhostBall = PoolGameController.GameInstance.GhostPallaGialla;
                _currentGhostBall2 = PoolGameController.GameInstance.GhostPallaGialla2;
                _nextPlayerGhostBall = PoolGameController.GameInstance.GhostPallaBianca;
                _nextPlayerGhostBall2 = PoolGameController.GameInstance.GhostPallaBianca2;
            }

            // Names used to tell what the sphere cast touched; they swap on yellow's turn.
            string _nomePallaAvversaria = "PallaGialla";
            string _nomePallaGiocatore = "PallaBianca";


            if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
            {
                _nomePallaAvversaria = "PallaBianca";
                _nomePallaGiocatore = "PallaGialla";
            }


            if (_count == 0)
            {
            		_currentGhostBall.SetActive(true);
            		// firstHit.point is written from the plain ray before the sphere cast, so it
            		// is updated even when that cast misses.
            		PoolGameController.GameInstance.firstHit.point=hit.point;
                Vector3 origine = transform.position;
                // A 0.25-radius sphere cast along the same direction, up to 50 units, finds where
                // this ball would first touch something.
                if (Physics.SphereCast(origine, 0.25f, ray.direction, out _raycastHit, 50))
                {
                    if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco)
                        _currentGhostBall.transform.position = PoolGameController.GameInstance.PallaBianca.transform.position;
                    else
                        _currentGhostBall.transform.position = PoolGameController.GameInstance.PallaGialla.transform.position;

                    _currentGhostBall.transform.LookAt(hit.point);
                    _currentGhostBall.transform.Translate(Vector3.forward * _raycastHit.distance);

                    Vector3 lineEnd = SphereOrCapsuleCastCenterOnCollision(transform.position, ray.direction, _raycastHit.distance);

                    _count++;
                    Vector3 direction = Vector3.Reflect(ray.direction, hit.normal);
                    line.SetVertexCount(_count + 1);
                    line.SetPosition(_count, lineEnd);

		            // The other player ball's own LineRenderer carries its predicted path.
		            LineRenderer palla;
		            palla=PoolGameController.GameInstance.PallaGialla.GetComponent<LineRenderer>();

		                        
		            if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
		                            palla = PoolGameController.GameInstance.PallaBianca.GetComponent<LineRenderer>();
		                            
		            // That path is drawn only when the first thing touched is the other player
		            // ball, _abilitaLineaDiMira is on and no online game is running. Its direction
		            // is the reversed contact normal flattened to the table, which runs from the
		            // contact point through that ball's centre.
		            if (_raycastHit.collider.name == _nomePallaAvversaria && PoolGameController.GameInstance._abilitaLineaDiMira && PoolGameController.GameInstance.onlineGameStarted()==false)
		            {
		                // Vertex 0 of that path is the other ball's centre; RayCastAvversaria
		                // appends the rest.
		                palla.SetVertexCount(1);
		                palla.SetPosition(0, _raycastHit.collider.transform.position);

		                Vector3 direction2 = -_raycastHit.normal;
		                direction2.y = 0;
		                Vector3 origine2 = _raycastHit.collider.transform.position;

		                RayCastAvversaria(new Ray(origine2, direction2), palla);
		                palla.enabled = true;
		            }
		            else
		            {
		                // Otherwise the other ball's path and both of the other player's ghosts
		                // are hidden.
		                palla.enabled = false;
		                _nextPlayerGhostBall.SetActive(false);
		                _nextPlayerGhostBall2.SetActive(false);
		            }
                // If the first contact is the other player ball, Pallino, the red pin or pins 1 to
                // 4, the line stops at that contact: the second ghost is hidden and no stub is
                // drawn.
                if (_raycastHit.collider.name == _nomePallaAvversaria || _raycastHit.collider.name == "Pallino" || _raycastHit.collider.name == "birilloRosso" || _raycastHit.collider.name == "birilloBianco1" || _raycastHit.collider.name == "birilloBianco2" || _raycastHit.collider.name == "birilloBianco3" || _raycastHit.collider.name == "birilloBianco4")
                {
                    _currentGhostBall2.SetActive(false);
                    return false;
                }
                // Any other first contact, such as a cushion, continues from the contact centre in
                // the reflected direction.
                RayCast(new Ray(lineEnd, direction), line);
                return true;

                }

            }
            else if (_count == 1)
            {

                // Depth 1 casts from the first ghost, where this ball would be at the first
                // contact.
                Vector3 origine = _currentGhostBall.transform.position;
                if (Physics.SphereCast(origine, 0.25f, ray.direction, out _raycastHit, 50))
                {
                    // The second ghost is hidden when the cast would touch the shooter's own ball.
                    if (_raycastHit.collider.name != _nomePallaGiocatore)
                    {
                        _currentGhostBall2.SetActive(true);
                        _currentGhostBall2.transform.position = _currentGhostBall.transform.position;


                        _currentGhostBall2.transform.LookAt(hit.point);
                        _currentGhostBall2.transform.Translate(Vector3.forward * _raycastHit.distance);
                    }
                    else
                    {
                        _currentGhostBall2.SetActive(false);
                    }

                    
                    Vector3 lineEnd = SphereOrCapsuleCastCenterOnCollision(_currentGhostBall.transform.position, ray.direction, _raycastHit.distance);
                    _count++;
                    Vector3 direction = Vector3.Reflect(ray.direction, hit.normal);
                    line.SetVertexCount(_count + 1);
                    line.SetPosition(_count, lineEnd);


                    // Same stop targets as at depth 0; otherwise the next call, at depth 2, only
                    // adds the stub.
                    if (_raycastHit.collider.name == _nomePallaAvversaria || _raycastHit.collider.name == "Pallino" || _raycastHit.collider.name == "birilloRosso" || _raycastHit.collider.name == "birilloBianco1" || _raycastHit.collider.name == "birilloBianco2" || _raycastHit.collider.name == "birilloBianco3" || _raycastHit.collider.name == "birilloBianco4")
                    {
                        return false;
                    }
                    RayCast(new Ray(lineEnd, direction), line);
                    return true;



                }
            }
            else
            {
                _count++;
                Vector3 direction = Vector3.Reflect(ray.direction, hit.normal);
                line.SetVertexCount(_count + 1);
                line.SetPosition(_count, hit.point);
                RayCast(new Ray(hit.point, direction), line);
                return true;
            }
        }

        // The line ends with one more point 5 units along the current ray. A path of ball →
        // cushion → cushion gives 4 points: the ball's centre, the first contact centre, the
        // second contact centre and the stub.
        line.SetVertexCount(_count + 2);
        line.SetPosition(_count + 1, ray.GetPoint(stickDist));
        return false;

    }

    private void Update()
    {
        // Only the two player balls go on; pins, Pallino and the four ghost objects return here.
        if (_sonoBirilloBianco1 || _sonoBirilloBianco2 || _sonoBirilloBianco3 || _sonoBirilloBianco4 || _sonoBirilloBianco5 || _sonoBirilloBianco6 || _sonoBirilloBianco7 || _sonoBirilloBianco8 || _sonoBirilloRosso)
            return;
        if (_sonoPallino || gameObject == PoolGameController.GameInstance.GhostPallaBianca || gameObject == PoolGameController.GameInstance.GhostPallaBianca2 || gameObject == PoolGameController.GameInstance.GhostPallaGialla || gameObject == PoolGameController.GameInstance.GhostPallaGialla2)
            return;
        
        
        // Runs for both balls between shots, on every turn, so the cushion count starts at zero
        // and the pre-impact latch is open for the next shot.
        if (PoolGameController.GameInstance.isStriking == false)
        {
            _nrDiRimbalzi = 0;
            _velocityBeforeCollisionSet = false;
        }

        // The line is drawn only on a human player's turn between shots, and only by that player's
        // ball.
        if (PoolGameController.GameInstance.CurrentPlayer.isCPU == false && PoolGameController.GameInstance.isStriking == false)
        {
            if ((PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco && _sonoPallaBianca) || (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo && _sonoPallaGialla))
            {
                {
                    // The redraw is skipped while both balls stand where they were at the last
                    // redraw and the left mouse button is up; holding the button redraws every
                    // frame.
                    if (PoolGameController.GameInstance.PallaBianca.transform.position == previousPositionPallaBianca && PoolGameController.GameInstance.PallaGialla.transform.position == previousPositionPallaGialla && Input.GetMouseButton(0) == false)
                    {
                        return;
                    }

                    previousPositionPallaBianca = PoolGameController.GameInstance.PallaBianca.transform.position;
                    previousPositionPallaGialla = PoolGameController.GameInstance.PallaGialla.transform.position;

                    // Both depth counters restart at 0 so that RayCast and RayCastAvversaria index
                    // their lines from the start.
                    _count = 0;
                    _countAvversaria = 0;

                    // Vertex 0 is the ball's centre; RayCast appends the rest.
                    GetComponent<LineRenderer>().SetVertexCount(1);
                    GetComponent<LineRenderer>().SetPosition(0, transform.position);

                    // strikeDirection is flattened onto the table plane so the prediction stays
                    // horizontal.
                    Vector3 direzione = PoolGameController.GameInstance.strikeDirection;
                    direzione.y = 0;
                    Vector3 origine = transform.position;
                    Ray ray1;

                    ray1 = new Ray(origine, direzione);
                    RayCast(ray1, GetComponent<LineRenderer>());
                    // The line is re-enabled here because FixedUpdate turns it off during a shot.
                    GetComponent<LineRenderer>().enabled = true;
                }
            }
        }
    }
}
