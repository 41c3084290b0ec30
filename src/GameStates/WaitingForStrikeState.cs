/*
 * Runs the phase of a billiards turn before a shot. The constructor sets up the cue, the timer and
 * the camera layout, and checks whether the current aim line is blocked. Update then lets a local
 * player zoom and aim, waits for an online opponent's shot, or searches for a computer shot. The
 * search sweeps the flat headings around the shooter's ball with sphere casts, following zero, one
 * or two reflections off the colliders named in `colliders`, for a line that reaches the opponent
 * ball and sends it on to one of the named target objects. It tries one shot type per frame from
 * an iterator field, first requiring a scoring line, then accepting any contact, and finally
 * striking along the existing strikeDirection. Every accepted search writes strikeDirection and
 * isStriking on the shared PoolGameController and installs a StrikingState, and orientaStecca must
 * follow so the cue matches the chosen heading.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GameStates
{
    /// <summary>
    /// In attesa del tiro. Rotazione della visuale dal punto di vista di Bianco o Giallo.
    /// </summary>
    public class WaitingForStrikeState : AbstractGameObjectState
    {
        //FIELDS

        private GameObject cue;
        /// <summary>
        /// Cached from gameController in the constructor. The drag handlers and orientaStecca pivot
        /// on these references, while the blockage check and the shot search read the balls through
        /// PoolGameController.GameInstance instead.
        /// </summary>
        private GameObject pallaBianca;
        private GameObject pallaGialla;
        /// <summary>
        /// The camera that a one-finger drag orbits around the shooter's ball. A horizontal drag
        /// turns it together with the cue and strikeDirection, while a vertical drag tilts only
        /// this camera.
        /// </summary>
        private GameObject mainCamera;


        //VIEW

        private float minFov = 10f;

        /// <summary>
        /// Together with minFov, bounds the field of view after mouse-wheel zoom, so the wheel
        /// keeps a perspective view between 10 and 180 degrees; the pinch path in Update clamps to
        /// its own 0.1–89.9 range instead.
        /// </summary>
        private float maxFov = 180f;

        /// <summary>
        /// Degrees of field of view per unit of the "Mouse ScrollWheel" axis: a wheel reading of
        /// 0.1 changes the view by 1 degree, and a positive reading widens it.
        /// </summary>
        private float sensitivity = 10f;




        /// <summary>
        /// The parent, cast once in the constructor. Every state change, strike direction and flag
        /// written by this class goes through it, so the cast must succeed or construction fails
        /// before any other setup.
        /// </summary>
        private PoolGameController gameController;

        /// <summary>
        /// Set only in the constructor, when the first thing along the inherited strikeDirection is
        /// neither ball. It makes the computer start its search at the shot types whose first leg
        /// reflects, and it decides where each Goriziana pass stops.
        /// </summary>
        bool _sonoImpallato;


        /// <summary>
        /// Names of the only colliders that the reflection tests bounce off. If a first leg hits
        /// anything else, a one- or two-reflection test fails. ArrayList.Contains compares the
        /// stored strings by value, so a scene object with a different name drops out of every
        /// reflected path.
        /// </summary>
        System.Collections.ArrayList colliders =
            new System.Collections.ArrayList();


        //CONSTRUCTOR

        public WaitingForStrikeState(MonoBehaviour parent) : base(parent)
        {
            // Direct cast: a parent that is not a PoolGameController throws InvalidCastException
            // here, before the cue, timer or cameras are touched.
            gameController = (PoolGameController)parent;
            // These references are read before anything else uses them, so the controller's cue,
            // balls and main camera must already be assigned when this state is created.
            cue = gameController.cue;
            pallaBianca = gameController.PallaBianca;
            pallaGialla = gameController.PallaGialla;
            mainCamera = gameController.mainCamera;

            // These four names are the full set accepted by RayCastUnaSponda and RayCastDueSponde
            // at every reflection; the list is built per instance and never changed afterwards.
            colliders.Add("spondacorta1");
            colliders.Add("spondacorta2");
            colliders.Add("spondalunga1");
            colliders.Add("spondalunga2");
            
            //Inizializzazioni
            cue.GetComponent<Renderer>().enabled = true;
            // The text and the value are reset together, so each new instance starts the online
            // countdown in Update from 60 seconds; once the local player's countdown runs, the
            // text shows two decimals.
            gameController.txtTimer.text = "60";
            gameController.timeLeft = 60;

            // Assigns the two camera roles. In 3D without study mode, the top camera becomes the
            // small view and the main camera the large one; with 2D on, the roles swap. If neither
            // branch matches, the roles left on the controller by earlier code stay as they were.
            if (PoolGameController.GameInstance.usa3DToggle.isOn &&
                !PoolGameController.GameInstance.modalitaStudioToggle.isOn)
            {
                PoolGameController.GameInstance.iconizedCamera =
                    PoolGameController.GameInstance.topCamera;

                PoolGameController.GameInstance.nonIconizedCamera =
                    PoolGameController.GameInstance.mainCamera;
            }
            else if (PoolGameController.GameInstance.usa2DToggle.isOn)
            {
                // The 2D branch is checked only when the 3D condition failed, so with both toggles
                // on and study mode off, the 3D layout wins.
                PoolGameController.GameInstance.iconizedCamera =
                    PoolGameController.GameInstance.mainCamera;

                PoolGameController.GameInstance.nonIconizedCamera =
                    PoolGameController.GameInstance.topCamera;
            }

            // Each role receives its fixed rectangle only after the roles are decided, so a swap
            // also moves each camera into the other viewport area.
            PoolGameController.GameInstance.iconizedCamera.GetComponent<Camera>().rect =
                PoolGameController.GameInstance.iconizedCameraRect;

            PoolGameController.GameInstance.nonIconizedCamera.GetComponent<Camera>().rect =
                PoolGameController.GameInstance.nonIconizedCameraRect;


            // The small view is drawn only while usaEntrambeToggle is on, and the large view is
            // always enabled, so at least one camera renders after construction.
            PoolGameController.GameInstance.iconizedCamera.GetComponent<Camera>().enabled =
                PoolGameController.GameInstance.usaEntrambeToggle.isOn;

            PoolGameController.GameInstance.nonIconizedCamera.GetComponent<Camera>().enabled =
                true;


            // The blockage check starts from the strike direction already on the controller,
            // flattened to the table plane. It does not aim at the opponent ball, so it reports
            // whether the current aim line is obstructed.
            Vector3 direction = PoolGameController.GameInstance.strikeDirection;
            direction.y = 0.0f;

            // Stays at the world origin if the current player is neither PlayerBianco nor
            // PlayerGiallo.
            Vector3 rayOrigin = Vector3.zero;

            //determino direzione e origine del raggio a partire dalla palla del giocatore corrente
            if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco)
            {
                rayOrigin = PoolGameController.GameInstance.PallaBianca.transform.position;
            }
            else if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
            {
                rayOrigin = PoolGameController.GameInstance.PallaGialla.transform.position;
            }

            Ray ray = new Ray(rayOrigin, direction);
            rayOrigin.y = 0.0f;
            // The check reaches 40 units with a sphere of radius 0.25, the same reach and radius
            // as the legs of the computer's shot search.
            float maxDistance = 40f;
            RaycastHit hit;
            // If nothing lies within 40 units, _sonoImpallato keeps its default false. Only a
            // first hit whose name is neither ball counts as blocked, so a rail, a target object
            // or any other collider in front sets it.
            if (Physics.SphereCast(ray.origin, 0.25f,
                ray.direction, out hit, maxDistance))
            {
                if (hit.collider.name != "PallaBianca" && hit.collider.name != "PallaGialla")
                {
                    _sonoImpallato = true;
                }
            }
            // A blocked line starts the iterator at UNASPONDA_DIRETTO. That member follows the
            // three types with a straight first leg in TipoDiTiro, and Update only steps forward
            // within a pass, so those three types are not tried in the first pass.
            if (_sonoImpallato)
            {
                tipoTiroIterator = TipoDiTiro.UNASPONDA_DIRETTO;
            }
        }

        /// <summary>
        /// Projects where the struck object goes next: from its transform position along the
        /// inverse contact normal, flattened, and asks RayCastDiretto whether target is the first
        /// thing within the distance. For a square hit by a ball travelling along +x, the normal is
        /// (-1, 0, 0), so the follow-up ray points along +x. The data of the second cast is
        /// discarded and only its yes or no is used.
        /// </summary>
        private bool provaAfarePuntiDiretto_(RaycastHit hit, float _maxDistance, string target)
        {
            //calcolo quale sarebbe il percorso se la buttassi in buca
            Vector3 directionEnd = -hit.normal;
            // Zeroing y keeps the projected path on the table plane even when the contact lies
            // slightly above or below the struck object's centre.
            directionEnd.y = 0.0f;
            // The follow-up starts at the struck collider's centre, not at the contact point, so
            // the projected path is the line through that centre along the inverse normal.
            Vector3 rayOriginEnd = hit.collider.transform.position;
            Ray rayEnd = new Ray(rayOriginEnd, directionEnd);

            RaycastHit hitEnd;

            if (RayCastDiretto(rayEnd, _maxDistance, target, out hitEnd))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same projection as provaAfarePuntiDiretto_, but the struck object's path must first meet
        /// a collider listed in colliders and then, after one reflection, have target as its first
        /// hit.
        /// </summary>
        private bool provaAfarePuntiUnaSponda_(RaycastHit hit, float _maxDistance, string target)
        {
            //calcolo quale sarebbe il percorso se la buttassi in buca
            Vector3 directionEnd = -hit.normal;
            directionEnd.y = 0.0f;
            Vector3 rayOriginEnd = hit.collider.transform.position;
            Ray rayEnd = new Ray(rayOriginEnd, directionEnd);

            RaycastHit hitEnd;

            if (RayCastUnaSponda(rayEnd, _maxDistance, target, out hitEnd))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same projection again, but the path must reflect off two listed colliders in turn before
        /// target is the first thing hit.
        /// </summary>
        private bool provaAfarePuntiDueSponde_(RaycastHit hit, float _maxDistance, string target)
        {
            //calcolo quale sarebbe il percorso se la buttassi in buca
            Vector3 directionEnd = -hit.normal;
            directionEnd.y = 0.0f;
            Vector3 rayOriginEnd = hit.collider.transform.position;
            Ray rayEnd = new Ray(rayOriginEnd, directionEnd);

            RaycastHit hitEnd;

            if (RayCastDueSponde(rayEnd, _maxDistance, target, out hitEnd))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// formulaX and formulaZ together place a direction on one side of the diamond |x| + |z| =
        /// 1, chosen by iteration 1 to 4, so the four sides cover every heading in the plane. With
        /// resolution 2000 and iteration 1, i = 500 gives (0.25, 0.75) and i = 2000 gives (1, 0);
        /// iteration 2 starts from that point.
        /// </summary>
        private float formulaX(int i, float resolution, int iteration)
        {
            switch (iteration)
            {
                case 1:
                    // Precedence makes this (1 / resolution) * i, which is i / resolution. It
                    // rises from 0 at i = 0 to 1 at i = resolution and keeps growing for larger i.
                    return 1.0f / resolution * i;

                case 2:
                    return 1.0f - 1.0f / resolution * i;

                case 3:
                    return -(1.0f / resolution * i);

                case 4:
                    return -1.0f + 1.0f / resolution * i;

                // Any iteration outside 1 to 4 gives 0 here and in formulaZ, a zero-length
                // heading.
                default:
                    return 0.0f;
            }
        }

        /// <summary>
        /// Paired with formulaX case by case. Side 1 runs from (0, 1) to (1, 0), side 2 to (0, -1),
        /// side 3 to (-1, 0), and side 4 back to (0, 1). The vectors are not unit length, since the
        /// midpoint of side 1 is (0.5, 0.5), but Unity's Ray constructor normalises its direction
        /// before any cast.
        /// </summary>
        private float formulaZ(int i, float resolution, int iteration)
        {
            switch (iteration)
            {
                case 1:
                    return 1.0f - 1.0f / resolution * i;

                case 2:
                    return -(1.0f / resolution * i);

                case 3:
                    return -1.0f + 1.0f / resolution * i;

                case 4:
                    return 1.0f / resolution * i;

                default:
                    return 0.0f;
            }
        }

        /// <summary>
        /// The first part names how the shooter's ball reaches the opponent ball, straight or after
        /// one reflection; the second names how the opponent ball then reaches the target, straight
        /// or after one or two reflections. Update walks this order by incrementing and treats
        /// UNASPONDA_UNASPONDA as the last value, so reordering members changes the search order
        /// and its stopping point.
        /// </summary>
        private enum TipoDiTiro
        {
            DIRETTO_DIRETTO,
            DIRETTO_UNASPONDA,
            DIRETTO_DUESPONDE,
            UNASPONDA_DIRETTO,
            UNASPONDA_UNASPONDA
        }

        /// <summary>
        /// Starts at DIRETTO_DIRETTO, value 0, unless the constructor found the line blocked.
        /// Update advances it by one member after each frame whose search fails.
        /// </summary>
        private TipoDiTiro tipoTiroIterator;
        /// <summary>
        /// Defaults to UNASPONDA_DIRETTO, the first member of TipoDiTiroGoriziana, so the first
        /// Goriziana pass always begins with the types whose first leg reflects.
        /// </summary>
        private TipoDiTiroGoriziana tipoTiroGorizianaIterator;
        /// <summary>
        /// The same five combinations as TipoDiTiro in another order. The two types with a
        /// reflected first leg come first, so a blocked pass can stop after them, while an
        /// unblocked pass runs on to DIRETTO_DUESPONDE.
        /// </summary>
        private enum TipoDiTiroGoriziana
        {
            UNASPONDA_DIRETTO,
            UNASPONDA_UNASPONDA,
            DIRETTO_DIRETTO,
            DIRETTO_UNASPONDA,
            DIRETTO_DUESPONDE
        }

        /// <summary>
        /// Shot search for the CINQUE_BIRILLI path. It runs twelve scans that alternate a straight
        /// and a one-reflection test toward the opponent ball, and hands each pair one target name:
        /// birilloRosso, birilloBianco1, birilloBianco2, birilloBianco3, birilloBianco4, then
        /// Pallino. The first accepted heading writes strikeDirection, sets isStriking, installs a
        /// StrikingState and returns true; false means every scan failed.
        /// </summary>
        private bool tiro(float resolution, bool provaPunti, TipoDiTiro tipoDiTiro)
        {
            // Holds the opponent ball's collider name, the ball the current player's shot must
            // reach first in every test below.
            string targetCollider = string.Empty;

            //determino direzione e origine del raggio a partire dalla palla del giocatore corrente
            if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco)
            {
                targetCollider = "PallaGialla";
            }
            else if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
            {
                targetCollider = "PallaBianca";
            }

            //4 formule in grado di descrivere una circonferenza sul piano, disegnando in modo continuo su tutte e 4 le diagonali del rettangolo
            Vector3 direction = PoolGameController.GameInstance.mainCamera.transform.forward;
            // Only this zeroed y carries into the scan. The loops below replace x and z at every
            // step, so the camera's heading does not change which headings are tried or in what
            // order.
            direction.y = 0.0f;

            Vector3 rayOrigin = Vector3.zero;

            //determino direzione e origine del raggio a partire dalla palla del giocatore corrente
            if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco)
            {
                rayOrigin = PoolGameController.GameInstance.PallaBianca.transform.position;
            }
            else if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
            {
                rayOrigin = PoolGameController.GameInstance.PallaGialla.transform.position;
            }

            // The origin is lowered to height 0, so every first leg runs in the plane y = 0
            // whatever the height of the ball's centre.
            rayOrigin.y = 0.0f;

            Ray ray;
            // 40 units is the reach of each leg; after a reflection the next leg gets the full 40
            // again.
            float maxDistance = 40f;
            RaycastHit hit;
            // aimScan holds the heading that may be written to strikeDirection. It is reused
            // across all twelve scans, and its y stays 0 because it is copied from direction.
            Vector3 aimScan = new Vector3();
            Ray aimRight;

            //diretto lineare dritto
            for (int m = 1; m <= 4; m++)
            {
                // i runs from 0 to resolution inclusive. With resolution 2000 that is 2001
                // headings per side and 8004 per scan, each costing at least one sphere cast.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    // A heading qualifies only if the first thing the 0.25-radius sphere meets
                    // within 40 units is the opponent ball; a nearer object of any other name
                    // rejects it.
                    if (RayCastDiretto(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        // When scoring is required, a qualifying heading only opens a local
                        // search; otherwise it is accepted as it stands.
                        if (provaPunti)
                        {
                            // Tries the qualifying heading and the next 50 steps along the same
                            // side, 51 headings in all, because a heading that only grazes the
                            // opponent ball may not send it toward the target while a slightly
                            // turned one can. Near the end of a side, j passes resolution and the
                            // formulas continue beyond the corner: side 1 with j = 2010 gives
                            // (1.005, -0.005).
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                // aimRight is rebuilt for each j from the same origin, so each
                                // candidate is tested on its own and does not depend on the
                                // previous one.
                                aimRight = new Ray(rayOrigin, aimScan);

                                // The type passed in by Update decides which combination must
                                // succeed. Each helper repeats a first-leg test along aimRight,
                                // projects the opponent ball's path to the target, and on success
                                // writes the controller state itself.
                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiro.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Without the scoring requirement, the first heading that reaches the
                            // opponent ball is struck at once, so the target names in later scans
                            // only matter when provaPunti is true.
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //una sponda
            for (int m = 1; m <= 4; m++)
            {
                // Runs only when the straight scan above accepted nothing. The same 8004 headings
                // are now tested for a path that reflects once off a listed collider before
                // meeting the opponent ball.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    // RayCastUnaSponda fails unless the first hit is a collider named in colliders
                    // and the reflected cast then meets the opponent ball before anything else.
                    if (RayCastUnaSponda(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            // The helper chosen by tipoDiTiro sets the rule for aimRight's first
                            // leg, so in this reflected scan a DIRETTO_* type still needs aimRight
                            // to reach the ball in a straight line.
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiro.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // The first reflected heading that reaches the opponent ball becomes
                            // strikeDirection. The stored vector is the heading toward the rail,
                            // not the direction after the bounce.
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //diretto sw
            for (int m = 1; m <= 4; m++)
            {
                // From this scan on, each pair repeats the straight and one-reflection tests with
                // a new target name; this pair requires the opponent ball's projected path to meet
                // birilloBianco1.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    // Same first-leg test as the opening scan. The same headings and the same
                    // scene give the same qualifying headings, and the candidates differ only in
                    // the target passed below.
                    if (RayCastDiretto(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            // For side m = 1 with resolution 2000, a qualifying i = 1000 puts the
                            // window from (0.5, 0.5) to (0.525, 0.475).
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                switch (tipoDiTiro)
                                {
                                    // Every helper in this scan receives birilloBianco1 as the
                                    // object that the opponent ball's projected path must reach
                                    // first.
                                    case TipoDiTiro.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //una sponda sw
            for (int m = 1; m <= 4; m++)
            {
                // One-reflection pass for birilloBianco1. The outer test matches the second scan,
                // so only the target handed to the helpers changes what is accepted.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastUnaSponda(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                // A reflected first heading combined with a DIRETTO_UNASPONDA type
                                // means aimRight itself must reach the ball straight, and the ball
                                // must then reach birilloBianco1 after one listed reflection.
                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiro.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //diretto se
            for (int m = 1; m <= 4; m++)
            {
                // Straight pass with birilloBianco2 as the target the opponent ball must reach.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    // Headings on side m = 3 run from (0, -1) at i = 0 to (-1, 0) at i =
                    // resolution; at i = 1000 the heading is (-0.5, -0.5).
                    if (RayCastDiretto(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                // The helpers here test birilloBianco2; a hit on any other object
                                // first along the projected path rejects the candidate.
                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiro.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //una sponda se
            for (int m = 1; m <= 4; m++)
            {
                // One-reflection pass for birilloBianco2; it is reached only when every earlier
                // scan found no accepted heading.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastUnaSponda(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                // UNASPONDA_UNASPONDA here needs aimRight to bounce once off a
                                // listed collider into the opponent ball and the ball's projected
                                // path to bounce once more before it meets birilloBianco2.
                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiro.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //diretto nw
            for (int m = 1; m <= 4; m++)
            {
                // Straight pass with birilloBianco3 as the target.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastDiretto(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            // j stays on side m, so the window never crosses into the next side
                            // even where j passes resolution; it extends past the corner instead.
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                // Each case below hands birilloBianco3 to its helper; a success
                                // leaves the method at once without trying the remaining j values.
                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiro.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //una sponda nw
            for (int m = 1; m <= 4; m++)
            {
                // One-reflection pass with birilloBianco3 as the target.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    // The mirrored second leg starts at the rail contact point and may travel
                    // another 40 units, so the reflected route can span up to 80 units.
                    if (RayCastUnaSponda(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiro.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //diretto ne
            for (int m = 1; m <= 4; m++)
            {
                // Straight pass with birilloBianco4 as the target.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastDiretto(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            // With resolution 2000, one step of j turns the heading by between
                            // about 0.029 and 0.057 degrees depending on where it lies on the
                            // side, so the 51 candidates span roughly 1.4 to 2.9 degrees.
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                // Here the target passed to each helper is birilloBianco4.
                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiro.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //una sponda ne
            for (int m = 1; m <= 4; m++)
            {
                // One-reflection pass with birilloBianco4 as the target.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastUnaSponda(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                // DIRETTO_DUESPONDE in this scan requires a straight aimRight to
                                // the opponent ball and then a projected path that reflects off
                                // two listed colliders before reaching birilloBianco4.
                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiro.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //diretto mezzogioco
            for (int m = 1; m <= 4; m++)
            {
                // Straight pass with Pallino as the target, the last name tried.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastDiretto(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            // The window starts at the qualifying i itself, so the heading that
                            // first touched the ball is always the first candidate.
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                // The helpers here test whether the opponent ball's projected path
                                // reaches Pallino first.
                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiro.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //una sponda mezzogioco
            for (int m = 1; m <= 4; m++)
            {
                // Final scan: one reflection toward the ball, with Pallino as the target.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastUnaSponda(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                // If no case succeeds for any j in any qualifying window, control
                                // falls to the end of the method.
                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiro.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiro.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            // Reached when no scan accepted a heading. No strikeDirection, flag or state has been
            // written, and Update then advances the iterator or falls back.
            return false;
        }

        /// <summary>
        /// Accepts aimPuntiRay when its first leg reaches colliderName straight and the opponent
        /// ball's projected path then reaches target straight. On success it writes the
        /// unnormalised aimPuntiScan to strikeDirection, sets isStriking and installs a new
        /// StrikingState. The &amp;&amp; skips the projection when the first leg fails.
        /// </summary>
        private bool provaAfarePuntiDirettoDiretto(string colliderName, float _maxDistance, out RaycastHit hit,
            Vector3 aimPuntiScan, Ray aimPuntiRay, string target)
        {
            if (RayCastDiretto(aimPuntiRay, _maxDistance, colliderName, out hit) && provaAfarePuntiDiretto_(hit, _maxDistance, target))
            {
                gameController.strikeDirection = aimPuntiScan;
                gameController.isStriking = true;
                gameController.currentState = new StrikingState(gameController);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Straight first leg; the opponent ball's projected path must reach target after one
        /// reflection off a listed collider.
        /// </summary>
        private bool provaAfarePuntiDirettoUnaSponda(string colliderName, float _maxDistance, out RaycastHit hit,
            Vector3 aimPuntiScan, Ray aimPuntiRay, string target)
        {
            if (RayCastDiretto(aimPuntiRay, _maxDistance, colliderName, out hit) && provaAfarePuntiUnaSponda_(hit, _maxDistance, target))
            {
                gameController.strikeDirection = aimPuntiScan;
                gameController.isStriking = true;
                gameController.currentState = new StrikingState(gameController);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Straight first leg; the opponent ball's projected path must reflect off two listed
        /// colliders before reaching target.
        /// </summary>
        private bool provaAfarePuntiDirettoDueSponde(string colliderName, float _maxDistance, out RaycastHit hit,
            Vector3 aimPuntiScan, Ray aimPuntiRay, string target)
        {
            if (RayCastDiretto(aimPuntiRay, _maxDistance, colliderName, out hit) && provaAfarePuntiDueSponde_(hit, _maxDistance, target))
            {
                gameController.strikeDirection = aimPuntiScan;
                gameController.isStriking = true;
                gameController.currentState = new StrikingState(gameController);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The first leg bounces once off a listed collider into the opponent ball.
        /// RayCastUnaSponda leaves hit as its last cast, the contact with the ball, so the
        /// projection starts from the ball's centre with that contact's normal.
        /// </summary>
        private bool provaAfarePuntiUnaSpondaDiretto(string colliderName, float _maxDistance, out RaycastHit hit,
            Vector3 aimPuntiScan, Ray aimPuntiRay, string target)
        {
            if (RayCastUnaSponda(aimPuntiRay, _maxDistance, colliderName, out hit) && provaAfarePuntiDiretto_(hit, _maxDistance, target))
            {
                gameController.strikeDirection = aimPuntiScan;
                gameController.isStriking = true;
                gameController.currentState = new StrikingState(gameController);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both legs use one reflection: aimRight bounces once into the opponent ball, and the
        /// ball's projected path bounces once before reaching target.
        /// </summary>
        private bool provaAfarePuntiUnaSpondaUnaSponda(string colliderName, float _maxDistance, out RaycastHit hit,
            Vector3 aimPuntiScan, Ray aimPuntiRay, string target)
        {
            if (RayCastUnaSponda(aimPuntiRay, _maxDistance, colliderName, out hit) && provaAfarePuntiUnaSponda_(hit, _maxDistance, target))
            {
                gameController.strikeDirection = aimPuntiScan;
                gameController.isStriking = true;
                gameController.currentState = new StrikingState(gameController);
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when a 0.25-radius sphere cast along the ray hits something within maxDistance
        /// and that first hit's name equals targetCollider; a nearer object of any other name makes
        /// it false.
        /// </summary>
        private bool RayCastDiretto(Ray ray, float maxDistance, string targetCollider,
            out RaycastHit hit)
        {
            if (Physics.SphereCast(ray.origin, 0.25f,
                ray.direction, out hit, maxDistance))
            {
                if (hit.collider.name == targetCollider)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Two-leg test. The first cast must hit a collider named in colliders; a second cast from
        /// that contact point along the reflected direction must then have targetCollider as its
        /// first hit. The out hit ends up describing the last cast made, so on success it is the
        /// contact with the target.
        /// </summary>
        private bool RayCastUnaSponda(Ray ray, float maxDistance, string targetCollider,
            out RaycastHit hit)
        {
            //se ho colpito una sponda, testo calcolando un percorso con una sponda
            if (Physics.SphereCast(ray.origin, 0.25f,
                ray.direction, out hit, maxDistance) && colliders.Contains(hit.collider.name))
            {
                // Vector3.Reflect mirrors the direction about the surface normal: moving (0.6, 0,
                // 0.8) into a wall whose normal is (-1, 0, 0) gives (-0.6, 0, 0.8).
                Vector3 directionAfterBounce = Vector3.Reflect(ray.direction, hit.normal);

                // The second leg gets the full maxDistance again, measured from the rail contact
                // point.
                if (Physics.SphereCast(hit.point, 0.25f,
                    directionAfterBounce, out hit, maxDistance))
                {
                    if (hit.collider.name == targetCollider)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Three-leg test. The first two casts must each hit a listed collider, with a reflection
        /// after each, and the third must hit targetCollider first; a failure at any leg returns
        /// false.
        /// </summary>
        private bool RayCastDueSponde(Ray ray, float maxDistance, string targetCollider,
            out RaycastHit hit)
        {
            //se ho colpito una sponda, testo calcolando un percorso con due sponde
            if (Physics.SphereCast(ray.origin, 0.25f,
                ray.direction, out hit, maxDistance) && colliders.Contains(hit.collider.name))
            {
                Vector3 directionAfterBounce = Vector3.Reflect(ray.direction, hit.normal);

                if (Physics.SphereCast(hit.point, 0.25f,
                    directionAfterBounce, out hit, maxDistance) && colliders.Contains(hit.collider.name))
                {
                    // The second reflection mirrors the running direction, so the two bounces
                    // compose: (0.6, 0, 0.8) off normal (-1, 0, 0) and then off (0, 0, -1) becomes
                    // (-0.6, 0, -0.8).
                    directionAfterBounce = Vector3.Reflect(directionAfterBounce, hit.normal);

                    if (Physics.SphereCast(hit.point, 0.25f,
                        directionAfterBounce, out hit, maxDistance))
                    {
                        if (hit.collider.name == targetCollider)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses thin raycasts instead of sphere casts. Returns false if the first object hit, or
        /// the first object hit after one reflection off whatever was struck, is one of the six
        /// named objects; otherwise, including when nothing is hit, it returns true. Unlike
        /// RayCastUnaSponda, the reflection does not require a collider from colliders.
        /// </summary>
        bool isSafeStrikeUnaSponda(Ray ray, float maxDistance)
        {
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, maxDistance))
            {
                if (hit.collider.name == "birilloRosso" || hit.collider.name == "birilloBianco1"
                    || hit.collider.name == "birilloBianco2" || hit.collider.name == "birilloBianco3"
                    || hit.collider.name == "birilloBianco4" || hit.collider.name == "Pallino")
                {
                    //se durante il percorso rilevo un oggetto di colore non safe, annullo la conferma
                    return false;
                }

                //se ci sono rimbalzi, testo sulla direzione dopo il primo rimbalzo
                Vector3 directionAfterBounce = Vector3.Reflect(ray.direction, hit.normal);

                // The second ray starts at the contact point and reaches another maxDistance; if
                // it hits nothing, the method returns true.
                if (Physics.Raycast(new Ray(hit.point, directionAfterBounce), out hit, maxDistance))
                {
                    //se ho colpito un birillo mentre continuo ancora
                    if (hit.collider.name == "birilloRosso" || hit.collider.name == "birilloBianco1"
                        || hit.collider.name == "birilloBianco2" || hit.collider.name == "birilloBianco3"
                        || hit.collider.name == "birilloBianco4" || hit.collider.name == "Pallino")
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false only when the first object on the ray is one of the six named objects and
        /// its centre is no farther from me than target is. With me at the origin, target 3 units
        /// away and birilloRosso's centre 2 units away, it returns false; at 4 units it returns
        /// true. Distances are measured between transform positions, not to the hit point.
        /// </summary>
        bool isSafeStrike(Ray ray, float maxDistance, GameObject me, GameObject target)
        {
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, maxDistance))
            {
                //se l'oggetto colpito non è safe
                if (hit.collider.name == "birilloRosso" || hit.collider.name == "birilloBianco1"
                    || hit.collider.name == "birilloBianco2" || hit.collider.name == "birilloBianco3"
                    || hit.collider.name == "birilloBianco4" || hit.collider.name == "Pallino")
                {
                    //se la distanza tra il mio punto e il punto colpito è minore della distanza tra il mio punto e la pallina avversaria
                    if (Vector3.Distance(me.transform.position, hit.collider.transform.position) <= 
                        Vector3.Distance(me.transform.position, target.transform.position))
                    {
                        return false;
                    }
                }
            }
            return true;
        }




        //AIMING

        private void orientaStecca()
        {
            //posizione e rotazione della stecca rispetto alla palla di chi tira
            GameObject palla = gameController.CurrentPlayer == gameController.PlayerGiallo ? pallaGialla : pallaBianca;
            // Puts the cue in a fixed pose behind the shooter's ball, then turns it about the
            // vertical through the ball by the heading of strikeDirection. Position and rotation
            // are reset first, so repeated calls do not pile up rotation; the result depends only
            // on the ball's position and strikeDirection.
            Vector3 cuePosition = palla.transform.position;
            // The cue starts MIN_DISTANCE behind the ball along -z, so the later RotateAround
            // swings it on a circle of that radius around the ball; if MIN_DISTANCE were 1 and the
            // ball sat at z = 2, the cue would start at z = 1.
            cuePosition.z = -PoolGameController.MIN_DISTANCE + palla.transform.position.z;
            // The height is fixed at 2.3 whatever the height of the ball.
            cuePosition.y = 2.3f;
            cue.transform.position = cuePosition;
            // A fixed starting orientation written component by component; the heading rotation
            // below is applied on top of it.
            cue.transform.rotation = new Quaternion(0, -0.35f, -0.4f, 0);

            Vector3 PlayerToOpponentDirection = gameController.strikeDirection.normalized;

            float angleToRotate = 0.0f;
            Vector3 axis = Vector3.zero;

            Quaternion.FromToRotation(pallaBianca.transform.position, pallaGialla.transform.position).ToAngleAxis(out angleToRotate, out axis);
            Quaternion q = Quaternion.LookRotation(PlayerToOpponentDirection);
            q.ToAngleAxis(out angleToRotate, out axis);
            // The angle that RotateAround receives is the value GetSignedAngle returns for the
            // identity rotation and LookRotation(strikeDirection) about Vector3.up.
            angleToRotate = PoolGameController.GetSignedAngle(
                Quaternion.identity, q, Vector3.up);

            //ruoto la stecca rispetto all'asse Y (verticale) di X gradi passando per la palla di chi tira
            cue.transform.RotateAround(
                palla.transform.position, Vector3.up, angleToRotate);
        }

        /// <summary>
        /// True while the computer still requires a scoring shot. Update clears it after a full
        /// pass of shot types fails, and the next full failure strikes along the existing
        /// strikeDirection.
        /// </summary>
        bool _provaPunti = true;

        /// <summary>
        /// Counts the frames of a re-placement request for this instance. A frame that sees 1
        /// places every object and advances the counter to 2; a frame that sees 2 is the checking
        /// round.
        /// </summary>
        int roundRiposizionaBirilli = 1;

        private void riposizionaBirilli()
        {
            // Re-places the target objects over two Update calls while the controller's
            // riposizionaBirilli flag is set and no strike is running. The first call puts each
            // object at its home point with zero velocity and identity rotation. The second call
            // checks each one against that point, disables any that moved more than 0.01 and
            // re-places the rest, then clears the flag so later calls do nothing.
            if (!gameController.isStriking)
            {
                if (gameController.riposizionaBirilli)
                {
                    bool _ultimoRound = false;
                    // Once the counter reaches 2 it stays there for this instance, so a later
                    // request handled by the same instance goes straight to the checking round.
                    if (roundRiposizionaBirilli == 2)
                    {
                        // Clearing the flag here ends the request even though the objects are
                        // still handled below in this same call.
                        gameController.riposizionaBirilli = false;
                        _ultimoRound = true;
                    }
                    else
                    {
                        roundRiposizionaBirilli++;
                    }



                    //BirilloRosso
                    if (_ultimoRound && (PoolGameController.GameInstance.BirilloRosso.transform.position -
                        new Vector3(0, 0, 0)).magnitude > 0.01f)
                    {
                        // In the checking round, an object whose transform sits more than 0.01
                        // from its home point is switched off and stopped; one resting at (0,
                        // 0.02, 0) is 0.02 away and gets disabled. The distance includes y, so a
                        // change in height counts as well.
                        PoolGameController.GameInstance.BirilloRosso.SetActive(false);

                        PoolGameController.GameInstance.BirilloRosso.
                            GetComponent<Rigidbody>().velocity =
                            Vector3.zero;
                    }
                    else
                    {
                        // Otherwise, and in every first-round call, the object is activated and
                        // snapped home through its Rigidbody, with velocity cleared and rotation
                        // reset, so the next physics step starts it at rest.
                        PoolGameController.GameInstance.BirilloRosso.SetActive(true);
                        PoolGameController.GameInstance.BirilloRosso.
                            GetComponent<Rigidbody>().position =
                            new Vector3(0, 0, 0);

                        PoolGameController.GameInstance.BirilloRosso.
                            GetComponent<Rigidbody>().velocity =
                            Vector3.zero;

                        PoolGameController.GameInstance.BirilloRosso.
                            GetComponent<Rigidbody>().rotation =
                            Quaternion.identity;
                    }

                    //BirilloBianco1
                    if (_ultimoRound && (PoolGameController.GameInstance.BirilloBianco1.transform.position -
                        new Vector3(0, 0, 0.5f)).magnitude > 0.01f)
                    {
                        // The same check-or-place rule for BirilloBianco1, with home point (0, 0,
                        // 0.5).
                        PoolGameController.GameInstance.BirilloBianco1.SetActive(false);

                        PoolGameController.GameInstance.BirilloBianco1.
                            GetComponent<Rigidbody>().velocity =
                            Vector3.zero;
                    }
                    else
                    {
                        PoolGameController.GameInstance.BirilloBianco1.SetActive(true);
                        PoolGameController.GameInstance.BirilloBianco1.
                            GetComponent<Rigidbody>().position =
                            new Vector3(0, 0, 0.5f);

                        PoolGameController.GameInstance.BirilloBianco1.
                            GetComponent<Rigidbody>().velocity =
                            Vector3.zero;

                        PoolGameController.GameInstance.BirilloBianco1.
                            GetComponent<Rigidbody>().rotation =
                            Quaternion.identity;
                    }

                    //BirilloBianco2
                    if (_ultimoRound && (PoolGameController.GameInstance.BirilloBianco2.transform.position -
                        new Vector3(0, 0, -0.5f)).magnitude > 0.01f)
                    {
                        // The same rule for BirilloBianco2, with home point (0, 0, -0.5).
                        PoolGameController.GameInstance.BirilloBianco2.SetActive(false);

                        PoolGameController.GameInstance.BirilloBianco2.
                            GetComponent<Rigidbody>().velocity =
                            Vector3.zero;
                    }
                    else
                    {
                        PoolGameController.GameInstance.BirilloBianco2.SetActive(true);
                        PoolGameController.GameInstance.BirilloBianco2.
                            GetComponent<Rigidbody>().position =
                            new Vector3(0, 0, -0.5f);

                        PoolGameController.GameInstance.BirilloBianco2.
                            GetComponent<Rigidbody>().velocity =
                            Vector3.zero;

                        PoolGameController.GameInstance.BirilloBianco2.
                            GetComponent<Rigidbody>().rotation =
                            Quaternion.identity;
                    }

                    //BirilloBianco3
                    if (_ultimoRound && (PoolGameController.GameInstance.BirilloBianco3.transform.position -
                        new Vector3(0.5f, 0, 0)).magnitude > 0.01f)
                    {
                        // The same rule for BirilloBianco3, with home point (0.5, 0, 0).
                        PoolGameController.GameInstance.BirilloBianco3.SetActive(false);

                        PoolGameController.GameInstance.BirilloBianco3.
                            GetComponent<Rigidbody>().velocity =
                            Vector3.zero;
                    }
                    else
                    {
                        PoolGameController.GameInstance.BirilloBianco3.SetActive(true);
                        PoolGameController.GameInstance.BirilloBianco3.
                            GetComponent<Rigidbody>().position =
                            new Vector3(0.5f, 0, 0);

                        PoolGameController.GameInstance.BirilloBianco3.
                            GetComponent<Rigidbody>().velocity =
                            Vector3.zero;

                        PoolGameController.GameInstance.BirilloBianco3.
                            GetComponent<Rigidbody>().rotation =
                            Quaternion.identity;
                    }

                    //BirilloBianco4
                    if (_ultimoRound && (PoolGameController.GameInstance.BirilloBianco4.transform.position -
                        new Vector3(-0.5f, 0, 0)).magnitude > 0.01f)
                    {
                        // The same rule for BirilloBianco4, with home point (-0.5, 0, 0).
                        PoolGameController.GameInstance.BirilloBianco4.SetActive(false);

                        PoolGameController.GameInstance.BirilloBianco4.
                            GetComponent<Rigidbody>().velocity =
                            Vector3.zero;
                    }
                    else
                    {
                        PoolGameController.GameInstance.BirilloBianco4.SetActive(true);
                        PoolGameController.GameInstance.BirilloBianco4.
                            GetComponent<Rigidbody>().position =
                            new Vector3(-0.5f, 0, 0);

                        PoolGameController.GameInstance.BirilloBianco4.
                            GetComponent<Rigidbody>().velocity =
                            Vector3.zero;

                        PoolGameController.GameInstance.BirilloBianco4.
                            GetComponent<Rigidbody>().rotation =
                            Quaternion.identity;
                    }

                    // Four more objects are handled only in GORIZIANA. Their home points lie 1
                    // unit from the centre along ±z and ±x, outside the 0.5 ring of the first
                    // four.
                    if (gameController._tipoDiGioco == PoolGameController.TipoDiGioco.GORIZIANA)
                    {
                        //BirilloBianco5
                        if (_ultimoRound && (PoolGameController.GameInstance.BirilloBianco5.transform.position -
                            new Vector3(0, 0, 1)).magnitude > 0.01f)
                        {
                            // BirilloBianco5 is checked against (0, 0, 1) with the same 0.01
                            // tolerance.
                            PoolGameController.GameInstance.BirilloBianco5.SetActive(false);

                            PoolGameController.GameInstance.BirilloBianco5.
                                GetComponent<Rigidbody>().velocity =
                                Vector3.zero;
                        }
                        else
                        {
                            PoolGameController.GameInstance.BirilloBianco5.SetActive(true);
                            PoolGameController.GameInstance.BirilloBianco5.
                                GetComponent<Rigidbody>().position =
                                new Vector3(0, 0, 1);

                            PoolGameController.GameInstance.BirilloBianco5.
                                GetComponent<Rigidbody>().velocity =
                                Vector3.zero;

                            PoolGameController.GameInstance.BirilloBianco5.
                                GetComponent<Rigidbody>().rotation =
                                Quaternion.identity;
                        }

                        //BirilloBianco6
                        if (_ultimoRound && (PoolGameController.GameInstance.BirilloBianco6.transform.position -
                            new Vector3(0, 0, -1)).magnitude > 0.01f)
                        {
                            // BirilloBianco6 is checked against (0, 0, -1).
                            PoolGameController.GameInstance.BirilloBianco6.SetActive(false);

                            PoolGameController.GameInstance.BirilloBianco6.
                                GetComponent<Rigidbody>().velocity =
                                Vector3.zero;
                        }
                        else
                        {
                            PoolGameController.GameInstance.BirilloBianco6.SetActive(true);
                            PoolGameController.GameInstance.BirilloBianco6.
                                GetComponent<Rigidbody>().position =
                                new Vector3(0, 0, -1);

                            PoolGameController.GameInstance.BirilloBianco6.
                                GetComponent<Rigidbody>().velocity =
                                Vector3.zero;

                            PoolGameController.GameInstance.BirilloBianco6.
                                GetComponent<Rigidbody>().rotation =
                                Quaternion.identity;
                        }

                        //BirilloBianco7
                        if (_ultimoRound && (PoolGameController.GameInstance.BirilloBianco7.transform.position -
                            new Vector3(1, 0, 0)).magnitude > 0.01f)
                        {
                            // BirilloBianco7 is checked against (1, 0, 0).
                            PoolGameController.GameInstance.BirilloBianco7.SetActive(false);

                            PoolGameController.GameInstance.BirilloBianco7.
                                GetComponent<Rigidbody>().velocity =
                                Vector3.zero;
                        }
                        else
                        {
                            PoolGameController.GameInstance.BirilloBianco7.SetActive(true);
                            PoolGameController.GameInstance.BirilloBianco7.
                                GetComponent<Rigidbody>().position =
                                new Vector3(1, 0, 0);

                            PoolGameController.GameInstance.BirilloBianco7.
                                GetComponent<Rigidbody>().velocity =
                                Vector3.zero;

                            PoolGameController.GameInstance.BirilloBianco7.
                                GetComponent<Rigidbody>().rotation =
                                Quaternion.identity;
                        }

                        //BirilloBianco8
                        if (_ultimoRound && (PoolGameController.GameInstance.BirilloBianco8.transform.position -
                            new Vector3(-1, 0, 0)).magnitude > 0.01f)
                        {
                            // BirilloBianco8 is checked against (-1, 0, 0).
                            PoolGameController.GameInstance.BirilloBianco8.SetActive(false);

                            PoolGameController.GameInstance.BirilloBianco8.
                                GetComponent<Rigidbody>().velocity =
                                Vector3.zero;
                        }
                        else
                        {
                            PoolGameController.GameInstance.BirilloBianco8.SetActive(true);
                            PoolGameController.GameInstance.BirilloBianco8.
                                GetComponent<Rigidbody>().position =
                                new Vector3(-1, 0, 0);

                            PoolGameController.GameInstance.BirilloBianco8.
                                GetComponent<Rigidbody>().velocity =
                                Vector3.zero;

                            PoolGameController.GameInstance.BirilloBianco8.
                                GetComponent<Rigidbody>().rotation =
                                Quaternion.identity;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shifts the angle by at most one full turn and then clamps it to [min, max]. For example,
        /// -400 becomes -40 before clamping, and 800 becomes 440, which only the clamp then limits.
        /// Values already within ±360 go straight to the clamp.
        /// </summary>
        public static float ClampAngle (float angle, float min, float max)
	    {
            if(angle < -360F)
	            angle += 360F;
            if(angle > 360F)
	            angle -= 360F;
            return Mathf.Clamp (angle, min, max);
        }

        public override void Update()
        {
            // While any of these panels is open, the state does nothing this frame: no
            // re-placement, computer search, online timer or input.
            if (gameController.menuAperto)
                return;

            if (gameController.pannelloEffettoAperto)
                return;

            if (gameController.pannelloLoginAperto)
                return;

            // Runs before the turn branches, so re-placement moves forward on computer, online and
            // local turns alike, but waits while isStriking is true.
            riposizionaBirilli();

            //TIRO DEL COMPUTER
            if (PoolGameController.GameInstance.CurrentPlayer.isCPU)
            {
                Debug.Log("timestamp waitingForStrikeState 1: " + System.DateTime.Now.ToLongTimeString());
                // The message stays visible over the frames the search spreads across; a
                // successful search and the final fallback strike hide it again.
                PoolGameController.GameInstance.stoPensandoMessage.GetComponent<Canvas>().enabled = true;

                // Only CINQUE_BIRILLI uses tiro and TipoDiTiro; every other game type goes through
                // tiroGoriziana and its own iterator.
                if (PoolGameController.GameInstance._tipoDiGioco == PoolGameController.TipoDiGioco.CINQUE_BIRILLI)
                {
                    // One shot type per frame. A success has already written strikeDirection and
                    // switched the state inside tiro, so only the message and the cue pose remain
                    // to update.
                    if (tiro(2000f, _provaPunti, tipoTiroIterator))
                    {
                        PoolGameController.GameInstance.stoPensandoMessage.GetComponent<Canvas>().enabled = false;
                        // orientaStecca must follow the search because it reads the
                        // strikeDirection that tiro just wrote.
                        orientaStecca();
                        Debug.Log("timestamp waitingForStrikeState 2: " + System.DateTime.Now.ToLongTimeString());
                        return;
                    }

                    // UNASPONDA_UNASPONDA is the last type, and reaching it without success ends
                    // the current pass.
                    if (tipoTiroIterator == TipoDiTiro.UNASPONDA_UNASPONDA)
                    {
                        // Second full failure: the computer strikes along the strikeDirection
                        // already on the controller, with the cue turned to match it first.
                        if (!_provaPunti)
                        {
                            gameController.isStriking = true;
                            orientaStecca();
                            gameController.currentState = new StrikingState(gameController);
                            PoolGameController.GameInstance.stoPensandoMessage.GetComponent<Canvas>().enabled = false;
                            return;
                        }

                        //nessun tiro per fare punti: riprovo solo per colpire la palla avversaria
                        _provaPunti = false;
                        // The second pass restarts from the first type, or from UNASPONDA_DIRETTO
                        // when the line was blocked, as the constructor chose. With provaPunti
                        // false, tiro's result does not depend on the type, so each frame repeats
                        // the same any-contact search until the iterator again reaches
                        // UNASPONDA_UNASPONDA.
                        tipoTiroIterator = TipoDiTiro.DIRETTO_DIRETTO;
                        if (_sonoImpallato)
                        {
                            tipoTiroIterator = TipoDiTiro.UNASPONDA_DIRETTO;
                        }
                        orientaStecca();
                        return;
                    }

                    // For an unblocked line, the first pass tries DIRETTO_DIRETTO,
                    // DIRETTO_UNASPONDA, DIRETTO_DUESPONDE, UNASPONDA_DIRETTO and
                    // UNASPONDA_UNASPONDA on five successive frames before the second pass begins.
                    tipoTiroIterator++;
                }
                else
                {
                    // The same frame-by-frame scheme for the Goriziana path, with its own iterator
                    // and end points.
                    if (tiroGoriziana(2000f, _provaPunti, tipoTiroGorizianaIterator))
                    {
                        PoolGameController.GameInstance.stoPensandoMessage.GetComponent<Canvas>().enabled = false;
                        orientaStecca();
                        return;
                    }

                    // A blocked line ends each pass at UNASPONDA_UNASPONDA after only the two
                    // types with a reflected first leg; an unblocked one runs all five members and
                    // ends at DIRETTO_DUESPONDE.
                    if (_sonoImpallato)
                    {
                        if (tipoTiroGorizianaIterator == TipoDiTiroGoriziana.UNASPONDA_UNASPONDA)
                        {
                            if (!_provaPunti)
                            {
                                gameController.isStriking = true;
                                orientaStecca();
                                gameController.currentState = new StrikingState(gameController);
                                PoolGameController.GameInstance.stoPensandoMessage.GetComponent<Canvas>().enabled = false;
                                return;
                            }

                            _provaPunti = false;
                            // In both branches, the second pass restarts at UNASPONDA_DIRETTO, the
                            // first member, so an unblocked second pass again runs all five
                            // frames.
                            tipoTiroGorizianaIterator = TipoDiTiroGoriziana.UNASPONDA_DIRETTO;
                            orientaStecca();
                            return;
                        }

                        tipoTiroGorizianaIterator++;
                    }
                    else
                    {
                        if (tipoTiroGorizianaIterator == TipoDiTiroGoriziana.DIRETTO_DUESPONDE)
                        {
                            if (!_provaPunti)
                            {
                                gameController.isStriking = true;
                                orientaStecca();
                                gameController.currentState = new StrikingState(gameController);
                                PoolGameController.GameInstance.stoPensandoMessage.GetComponent<Canvas>().enabled = false;
                                return;
                            }

                            _provaPunti = false;
                            tipoTiroGorizianaIterator = TipoDiTiroGoriziana.UNASPONDA_DIRETTO;
                            orientaStecca();
                            return;
                        }

                        tipoTiroGorizianaIterator++;
                    }
                }
                // On the computer's turn, the frame never reaches the timer, network or input code
                // below.
                return;
            }

            //TIMER ONLINE
            if (gameController.onlineGameStarted())
            {
                // Only the local player's own turn counts down: timeLeft loses the frame's
                // deltaTime, and the text shows two decimals, so 59.9834 reads "59.98".
                if (gameController.CurrentPlayer == gameController._onlinePlayer_ME)
                {
                    gameController.timeLeft -= Time.deltaTime;
                    gameController.txtTimer.text = gameController.timeLeft.ToString("F2");
                }
                else
                {
                    // On the opponent's turn the text is blanked, but timeLeft keeps its value.
                    gameController.txtTimer.text = string.Empty;
                }
            }
            else
            {
                // Outside an online game the countdown text is blank and timeLeft does not change.
                gameController.txtTimer.text = string.Empty;
            }

            // Expiry is checked every frame of an online game. The text is forced to "0" on either
            // player's turn, but only the local player's own expiry is reported and ends the
            // frame.
            if (gameController.onlineGameStarted() && gameController.timeLeft <= 0f)
            {
                gameController.txtTimer.text = "0";
                if (gameController.CurrentPlayer == gameController._onlinePlayer_ME)
                {
                    Debug.Log("Biliardo Log - tempo scaduto");
                    // The network notice is sent before the controller handles the expiry locally,
                    // and the frame ends without reading any aiming input.
                    OnlineGame.GameInstance.sendPallaInMano();
                    gameController.tempoScadutoPallaInMano();
                    return;
                }
            }

            //turno dell'avversario online: attendo il suo tiro
            if (gameController.onlineGameStarted() && gameController.CurrentPlayer != gameController._onlinePlayer_ME)
            {
                // The local strike controls stay locked for the whole opponent turn and are
                // re-enabled only when a frame reaches the local branch below.
                PoolGameController.GameInstance.strikeButton.GetComponent<Button>().interactable = false;
                PoolGameController.GameInstance.forzaSlider.interactable = false;

                // The received-shot flag is cleared before the switch, so the same received shot
                // is not acted on again.
                if (gameController._onlineTiroRicevuto)
                {
                    gameController._onlineTiroRicevuto = false;
                    PoolGameController.GameInstance.stoPensandoMessage.GetComponent<Canvas>().enabled = false;
                    gameController.isStriking = true;
                    // The cue is turned to the strikeDirection already held by the controller
                    // before the striking state takes over.
                    orientaStecca();
                    gameController.currentState = new StrikingState(gameController);
                }
                // Returns on every frame of the opponent's turn, with or without a received shot,
                // so no local zoom or aiming runs.
                return;
            }

            PoolGameController.GameInstance.strikeButton.GetComponent<Button>().interactable = true;
            PoolGameController.GameInstance.forzaSlider.interactable = true;

            //ZOOM
            float fov = gameController.nonIconizedCamera.GetComponent<Camera>().fieldOfView;
            // Wheel zoom acts only on the large view: a reading of 0.1 adds 0.1 × 10 = 1 degree,
            // and the result is clamped to 10–180.
            fov += Input.GetAxis("Mouse ScrollWheel") * sensitivity;
            fov = Mathf.Clamp(fov, minFov, maxFov);

            gameController.nonIconizedCamera.GetComponent<Camera>().fieldOfView = fov;

            float mult = 110f - Mathf.Pow(100, PoolGameController.GameInstance.aimingScalingFactor);

            // Full study mode, where the balls have not yet been set down, hands control to
            // ModalitaStudioState before any touch input is read.
            bool isModalitaStudioFull = gameController.modalitaStudioToggle.isOn
                && !PoolGameController.GameInstance._modStudioBigliePosate;

            if (isModalitaStudioFull)
            {
                gameController.currentState = new ModalitaStudioState(gameController);
                return;
            }

            // The drag-speed factor for the rotation below: 32 − 30^aimingScalingFactor gives 31
            // at 0, about 26.5 at 0.5 and 2 at 1, so a larger scaling factor slows aiming.
            mult = 32f - Mathf.Pow(30, PoolGameController.GameInstance.aimingScalingFactor);
            float touchZoomSpeed = 0.1f;
            float orthoZoomSpeed = 0.1f;

            // Two fingers pinch-zoom. This branch does not return, so the startStriking check at
            // the end still runs in the same frame.
            if (Input.touchCount == 2)
            {
                // Store both touches. 
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                // Find the position in the previous frame of each touch. 
                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                // Find the magnitude of the vector (the distance) between the touches in each frame. 
                float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                // Find the difference in the distances between each frame.
                float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                // The difference is positive when the fingers move together: going from 300 to 280
                // pixels apart gives 20, which adds 2 to the orthographic size or 2 degrees to the
                // field of view, widening the view. Only the perspective result is clamped.
                if (gameController.nonIconizedCamera.GetComponent<Camera>().orthographic)
                {
                    // Change the orthographic size based on the change in distance between the touches.
                    gameController.nonIconizedCamera.GetComponent<Camera>().orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;
                    Debug.Log("sono qui 1");
                }
                else
                {
                    // Otherwise change the field of view based on the change in distance between the touches.
                    gameController.nonIconizedCamera.GetComponent<Camera>().fieldOfView += deltaMagnitudeDiff * touchZoomSpeed;
                    Debug.Log("sono qui 2");

                    // Clamp the field of view to make sure it's between 0.1 and 89.9.
                    gameController.nonIconizedCamera.GetComponent<Camera>().fieldOfView = Mathf.Clamp(gameController.nonIconizedCamera.GetComponent<Camera>().fieldOfView, 0.1f, 89.9f);
                }
            }
            else if(Input.touchCount == 1)
            {
                //ROTATE
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {

                    // While the spin control is in use, a moving finger does not aim.
                    if (gameController.isDoingSpinning)
                    {
                        return;
                    }


                    // The drag amounts come from Unity's "Mouse X" and "Mouse Y" axes and are read
                    // only while exactly one touch is moving.
                    float mouseHorizontal = Input.GetAxis("Mouse X");
                    float mouseVertical = Input.GetAxis("Mouse Y");


                    // Touches whose current pointer x lies in the rightmost 200 pixels are ignored
                    // for aiming; on a 1920-pixel-wide screen, that is any x above 1720.
                    if (Input.mousePosition.x > (Screen.width - 200))
                    {
                        return;
                    }


                    #region rotazione camera sinistra-destra
                    // A horizontal drag turns strikeDirection, the main camera and the cue by the
                    // same angle about the vertical through the white ball, so the shot heading,
                    // the view and the cue stay aligned.
                    if (gameController.CurrentPlayer == gameController.PlayerBianco)
                    {
                        if (mouseHorizontal != 0)
                        {
                            // Scaled by the frame time: a drag reading of 0.5 with mult 31 at 60
                            // frames per second, deltaTime about 0.0167, turns about 0.26 degrees
                            // that frame.
                            float anglePallaStecca = mouseHorizontal * mult * Time.deltaTime;


                            //ruoto la direzione strikeDirection (è invisibile) di X gradi
                            gameController.strikeDirection =
                                Quaternion.AngleAxis(anglePallaStecca, Vector3.up) *
                                gameController.strikeDirection;

                            //ruoto la camera di X gradi
                            mainCamera.transform.RotateAround(
                                pallaBianca.transform.position, Vector3.up, anglePallaStecca);

                            //ruoto la stecca di X gradi
                            cue.transform.RotateAround(
                                pallaBianca.transform.position, Vector3.up, anglePallaStecca);

                        }

                        // Vertical tilt applies only when the main camera is not the small view.
                        // It orbits the camera about its own right axis through the ball and
                        // leaves strikeDirection and the cue untouched.
                        if (PoolGameController.GameInstance.iconizedCamera != PoolGameController.GameInstance.mainCamera)
                        {
                            if (mouseVertical != 0)
                            {
                                float anglePallaStecca = mouseVertical * mult * Time.deltaTime;

                                //vertical
                                Vector3 rotateAxis = mainCamera.transform.TransformDirection(Vector3.right);
                                mainCamera.transform.RotateAround(pallaBianca.transform.position, rotateAxis, anglePallaStecca);
                            }
                        }
                    }
                    else if (gameController.CurrentPlayer == gameController.PlayerGiallo)
                    {
                        // The same handling for PlayerGiallo, pivoting on the yellow ball.
                        if (mouseHorizontal != 0)
                        {
                            float anglePallaStecca = mouseHorizontal * mult * Time.deltaTime;

                            //ruoto la direzione strikeDirection (è invisibile) di X gradi
                            gameController.strikeDirection =
                                Quaternion.AngleAxis(anglePallaStecca, Vector3.up) *
                                gameController.strikeDirection;


                            //ruoto la camera di X gradi
                            mainCamera.transform.RotateAround(
                                pallaGialla.transform.position, Vector3.up, anglePallaStecca);

                            //ruoto la stecca di X gradi
                            cue.transform.RotateAround(
                                pallaGialla.transform.position, Vector3.up, anglePallaStecca);
                        }

                        if (PoolGameController.GameInstance.iconizedCamera != PoolGameController.GameInstance.mainCamera)
                        {
                            if (mouseVertical != 0)
                            {
                                float anglePallaStecca = mouseVertical * mult * Time.deltaTime;

                                //vertical
                                Vector3 rotateAxis = mainCamera.transform.TransformDirection(Vector3.right);
                                mainCamera.transform.RotateAround(pallaGialla.transform.position, rotateAxis, anglePallaStecca);
                            }
                        }
                    }

                    // A moving single touch always ends the frame here, so startStriking is not
                    // checked while the player is dragging.
                    return;

                    #endregion rotazione sinistra-destra
                }
            }

            // Reached on frames without a one-finger drag. When the controller's startStriking
            // flag is set, this hands over to StrikingState without calling orientaStecca; the cue
            // keeps the pose left by the drag handling.
            if (gameController.startStriking)
            {
                gameController.currentState = new StrikingState(gameController);
            }
        }



        //BILIARDO ALL'ITALIANA

        private bool tiroGoriziana(float resolution, bool provaPunti, TipoDiTiroGoriziana tipoDiTiro)
        {
            // The same twelve-scan search as tiro, with the same headings, target order and
            // acceptance rules, but keyed on TipoDiTiroGoriziana. Its outcome depends only on
            // which member is passed, not on that member's position in the enum.
            string targetCollider = string.Empty;

            //determino direzione e origine del raggio a partire dalla palla del giocatore corrente
            if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco)
            {
                targetCollider = "PallaGialla";
            }
            else if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
            {
                targetCollider = "PallaBianca";
            }

            //4 formule in grado di descrivere una circonferenza sul piano, disegnando in modo continuo su tutte e 4 le diagonali del rettangolo
            Vector3 direction = PoolGameController.GameInstance.mainCamera.transform.forward;
            // As in tiro, only the zeroed y survives into the scan; x and z come from formulaX and
            // formulaZ at every step.
            direction.y = 0.0f;

            Vector3 rayOrigin = Vector3.zero;

            //determino direzione e origine del raggio a partire dalla palla del giocatore corrente
            if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerBianco)
            {
                rayOrigin = PoolGameController.GameInstance.PallaBianca.transform.position;
            }
            else if (PoolGameController.GameInstance.CurrentPlayer == PoolGameController.GameInstance.PlayerGiallo)
            {
                rayOrigin = PoolGameController.GameInstance.PallaGialla.transform.position;
            }

            // All first legs start from the shooter's ball projected onto y = 0.
            rayOrigin.y = 0.0f;

            Ray ray;
            float maxDistance = 40f;
            RaycastHit hit;
            Vector3 aimScan = new Vector3();
            Ray aimRight;

            //diretto lineare dritto
            for (int m = 1; m <= 4; m++)
            {
                // Straight first leg toward the opponent ball, with birilloRosso as the target. On
                // side m = 2 the heading runs from (1, 0) through (0.5, -0.5) to (0, -1).
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    // RayCastDiretto returns false when another object is nearer than the opponent
                    // ball along this sphere cast, so a heading blocked by a target object is
                    // skipped even when the ball lies behind it.
                    if (RayCastDiretto(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            // 51 candidates per qualifying heading. With resolution 2000, each
                            // step turns the heading by between about 0.029 and 0.057 degrees, so
                            // the window spans roughly 1.4 to 2.9 degrees.
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                // Each member routes to the same helper as in tiro;
                                // DIRETTO_DUESPONDE, for instance, needs a straight first leg and
                                // a projected path with two listed reflections.
                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiroGoriziana.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Any-contact acceptance, as in tiro: strikeDirection receives the
                            // flat, unnormalised heading, such as (0.25, 0, 0.75) for side 1 at i
                            // = 500 with resolution 2000.
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //una sponda
            for (int m = 1; m <= 4; m++)
            {
                // One-reflection scan toward birilloRosso. It is reached only after all 8004
                // straight headings failed, so a search that ends here has already cost at least
                // that many sphere casts.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    // Two sphere casts must succeed for a heading to pass: the rail contact, then
                    // the ball contact along the mirrored direction.
                    if (RayCastUnaSponda(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                // UNASPONDA_DIRETTO and UNASPONDA_UNASPONDA, the first members
                                // tried on a blocked line, need aimRight to reach the opponent
                                // ball via one listed reflection.
                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiroGoriziana.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloRosso"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //diretto sw
            for (int m = 1; m <= 4; m++)
            {
                // The birilloBianco1 pair begins. The outer tests match the first pair exactly, so
                // only the target name changes what the window search accepts.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastDiretto(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiroGoriziana.DIRETTO_DIRETTO:
                                        // The opponent ball's projected path, from its centre
                                        // along the inverse contact normal, must meet
                                        // birilloBianco1 before anything else.
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //una sponda sw
            for (int m = 1; m <= 4; m++)
            {
                // One-reflection pass for birilloBianco1.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastUnaSponda(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                // Here the helpers receive birilloBianco1; a success returns from
                                // inside the switch and skips the rest of the window.
                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiroGoriziana.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco1"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //diretto se
            for (int m = 1; m <= 4; m++)
            {
                // Straight pass with birilloBianco2 as the target.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastDiretto(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            // For side m = 4 with resolution 2000, a qualifying i = 1500 puts the
                            // window from (-0.25, 0.75) to (-0.225, 0.775).
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                switch (tipoDiTiro)
                                {
                                    // The helpers in this scan test birilloBianco2 as the target
                                    // of the projected path.
                                    case TipoDiTiroGoriziana.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //una sponda se
            for (int m = 1; m <= 4; m++)
            {
                // One-reflection pass for birilloBianco2.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastUnaSponda(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiroGoriziana.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco2"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //diretto nw
            for (int m = 1; m <= 4; m++)
            {
                // Straight pass with birilloBianco3 as the target.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastDiretto(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                // Each case hands birilloBianco3 to its helper, which writes
                                // strikeDirection itself when it succeeds.
                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiroGoriziana.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //una sponda nw
            for (int m = 1; m <= 4; m++)
            {
                // One-reflection pass for birilloBianco3.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastUnaSponda(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiroGoriziana.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco3"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //diretto ne
            for (int m = 1; m <= 4; m++)
            {
                // Straight pass with birilloBianco4 as the target.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastDiretto(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                // The helpers here receive birilloBianco4.
                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiroGoriziana.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //una sponda ne
            for (int m = 1; m <= 4; m++)
            {
                // One-reflection pass for birilloBianco4.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastUnaSponda(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiroGoriziana.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "birilloBianco4"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //diretto mezzogioco
            for (int m = 1; m <= 4; m++)
            {
                // Straight pass with Pallino, the last target name tried.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastDiretto(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                // The helpers here test whether the opponent ball's projected path
                                // reaches Pallino first.
                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiroGoriziana.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            //una sponda mezzogioco
            for (int m = 1; m <= 4; m++)
            {
                // Final scan: one reflection toward the ball, with Pallino as the target.
                for (int i = 0; i <= resolution; i++)
                {
                    float x = formulaX(i, resolution, m);
                    float z = formulaZ(i, resolution, m);
                    direction.x = x;
                    direction.z = z;

                    ray = new Ray(rayOrigin, direction);

                    if (RayCastUnaSponda(ray, maxDistance, targetCollider, out hit))
                    {
                        aimScan.x = direction.x;
                        aimScan.y = direction.y;
                        aimScan.z = direction.z;

                        if (provaPunti)
                        {
                            for (int j = i; j <= i + 50; j++)
                            {
                                float x2 = formulaX(j, resolution, m);
                                float z2 = formulaZ(j, resolution, m);
                                aimScan.x = x2;
                                aimScan.z = z2;

                                aimRight = new Ray(rayOrigin, aimScan);

                                switch (tipoDiTiro)
                                {
                                    case TipoDiTiroGoriziana.DIRETTO_DIRETTO:
                                        if (provaAfarePuntiDirettoDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_UNASPONDA:
                                        if (provaAfarePuntiDirettoUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.DIRETTO_DUESPONDE:
                                        if (provaAfarePuntiDirettoDueSponde(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_DIRETTO:
                                        if (provaAfarePuntiUnaSpondaDiretto(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                    case TipoDiTiroGoriziana.UNASPONDA_UNASPONDA:
                                        if (provaAfarePuntiUnaSpondaUnaSponda(targetCollider,
                                            maxDistance, out hit, aimScan, aimRight, "Pallino"))
                                        {
                                            return true;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            gameController.strikeDirection = aimScan;
                            gameController.isStriking = true;
                            gameController.currentState = new StrikingState(gameController);
                            return true;
                        }
                    }
                }
            }

            // As at the end of tiro, no scan accepted a heading and nothing on the controller was
            // written; Update then advances tipoTiroGorizianaIterator or falls back.
            return false;
        }

    }
}
