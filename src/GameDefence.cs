/*
 * Runs a timed defence round in which aliens spawn at random places, walk toward the nearest
 * person and, once they arrive, drain a shared life pool until the player taps them away.
 * Update_This drives the round each frame: it totals the damage from attacking aliens, spawns new
 * aliens on a shrinking delay, and ends with GameFail when life hits zero or GameWin when gameTime
 * runs out. StartAlian, the tap handler and two iTween completion callbacks move each alien
 * through the aliens dictionary from GO to ATTACK and finally to removal. Stars depend only on how
 * much life is left.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameDefence : Game 
{
    public ProgressBar progress;
    public List<Animator> persons;
    public GameObject alienProto;
    public GameObject aliensPlaces;
    public int gameTime = 90;
    /// <summary>
    /// Distance short of the chosen person at which an alien's walk ends; StartAlian subtracts it
    /// from the full approach distance.
    /// </summary>
    public float attackRadius = 0;
    /// <summary>
    /// Life lost per second by each attacking alien, so damage grows with the number of attackers.
    /// </summary>
    public float attackDamage = 10;
    public int maxPersonsLife = 100;
    public float delayMax = 3;
    public float delayMin = 1;
    public float goTimeMax = 5;
    public float goTimeMin = 2;


    public List<AudioClip> alienOutSounds;
    public List<AudioClip> personsDamageSounds;

    //------------------------------------
    enum AlianState
    {
        WAIT, 
        GO, 
        ATTACK
    }
    //------------------------------------
    Dictionary<GameObject, AlianState> aliens;
    List<GameObject> places;    

    Randomizer rndPlaces;
    int count = 0;
    float life;

    Randomizer rndAlienOutSound;
    Randomizer rndPersonsDamageSound;

    float lastAlienTime = -1;
    /// <summary>
    /// -1 means the current attack has not yet been timed, so the first attacking frame only plays
    /// a sound and deals no damage.
    /// </summary>
    float lastDamageTime = -1;
    string currTrigger;
    //------------------------------------
    public GameDefence()    
    {
    }
    //----------------------------------------
    float GetLife(int stars)
    {
        // Life threshold for each star count: with maxPersonsLife 100 it is 100 for 3, 50 for 2
        // and 0 for 1.
        if (stars == 3)
            return maxPersonsLife;
        else if (stars == 2)
            return maxPersonsLife * 0.5f;
        else if (stars == 1)
            return 0;
        return 0;
    }
    //----------------------------------------
    override protected int currStars()
    {
        // Keeping three stars requires full life, so any damage at all costs a star; life from 50
        // up to 99.9 gives 2 and anything lower gives 1.
        if(life >= GetLife(3))
            return 3;
        if(life >= GetLife(2))
            return 2;
        if(life >= GetLife(1))
            return 1;
        return 0;
    }
    //----------------------------------------
    override protected void Init()
    {
        rndAlienOutSound = new Randomizer(alienOutSounds.Count);
        rndPersonsDamageSound = new Randomizer(personsDamageSounds.Count);
        aliens = new Dictionary<GameObject, AlianState>();
        // Each child of aliensPlaces is a spawn point; its position and scale are copied to the
        // aliens spawned there.
        places = ObjBase.GetChildsList(aliensPlaces);        
        rndPlaces = new Randomizer(places.Count);
        progress.Init(gameTime, 0);
        interFace.InitStars(GetLife(3), GetLife(2), GetLife(1));
        interFace.SetProgressCircle(maxPersonsLife, maxPersonsLife);
        life = maxPersonsLife;
    }
    //----------------------------------------
    void StartAlian()
    {
        GameObject cell = places[rndPlaces.GetRandom()];
        GameObject alien = GameObject.Instantiate(alienProto);
        alien.transform.SetParent(transform);
        alien.transform.position = cell.transform.position;
        alien.transform.localScale = cell.transform.localScale;       
        // Registered as GO, so the alien does no damage until its walk tween completes.
        aliens.Add(alien, AlianState.GO);
        TouchObject tObj = alien.GetComponent<TouchObject>();
        // The TouchObject and Collider are added when missing so that taps on the clone reach
        // OnAlienTap.
        if (tObj == null)
            tObj = alien.AddComponent<TouchObject>();
        tObj.onTapActionExternId = OnAlienTap;
        if (alien.GetComponent<Collider>() == null)
            alien.AddComponent<BoxCollider>();

        //search nearest person
        float mindx = float.MaxValue;
        Animator person = null;
        // Nearest is measured along x only, so a person straight above or below the alien counts
        // as distance zero.
        foreach (Animator p in persons)
        {
            float dx = Mathf.Abs(p.transform.position.x - alien.transform.position.x);
            if (dx < mindx)
            {
                mindx = dx;
                person = p;
            }
        }

        Vector3 ppos = person.transform.position;
        ppos.z = alien.transform.position.z;
        Vector3 d = (ppos - alien.transform.position);
        // Shortens the approach vector by attackRadius: with the alien at x 0, the person at x 10
        // and attackRadius 2, the length drops from 10 to 8 and the alien stops at x 8.
        d = d.normalized * (d.magnitude - this.attackRadius);
        ppos = alien.transform.position + d;
        // Walk time comes from GetGoTime, so aliens spawned later in the round walk faster; when
        // the walk ends, AlienGoComplete receives the alien.
        iTween.MoveTo(alien, iTween.Hash("position", ppos, "time", GetGoTime(), "easetype", "linear", 
                                        "oncompletetarget", this.gameObject, "oncomplete", "AlienGoComplete", "oncompleteparams", alien));
    }
    //----------------------------------------
    void OnAlienTap(int id)
    {
        foreach (GameObject alien in aliens.Keys)
        {
            if (alien.GetInstanceID() == id)
            {
                // The tapped alien stays in the dictionary with its current state while it flies
                // out, so an attacking alien keeps dealing damage for the 0.5 s it takes to rise
                // 500 units.
                Vector3 pos = alien.transform.position + 500 * Vector3.up;
                iTween.MoveTo(alien, iTween.Hash("position", pos, "time", 0.5f, "easetype", "linear",
                                                 "oncompletetarget", this.gameObject, "oncomplete", "OnAlienFlyOutComplete", "oncompleteparams", alien));
                playAudio(alienOutSounds[rndAlienOutSound.GetRandom()]);
                break;
            }
        }
    }
    //----------------------------------------
    void OnAlienFlyOutComplete(GameObject alien)
    {
        if (aliens.ContainsKey(alien))
            aliens.Remove(alien);
        Destroy(alien);
    }
    //------------------------------------
    void AlienGoComplete(GameObject alien)
    {
        // The check skips walks that end after the round is over or after the alien has already
        // been removed.
        if(started && !finished && aliens.ContainsKey(alien))
            aliens[alien] = AlianState.ATTACK;
    }
    //------------------------------------
    float GetDelay()
    {
        // Spawn delay slides linearly from delayMax to delayMin over the round: with gameTime 90,
        // at 45 s k is 0.5 and the delay is 3 + (1 - 3) * 0.5 = 2 s.
        float k = (Time.time - startTime) / this.gameTime;
        return (this.delayMax + (this.delayMin -this.delayMax) * k);
    }
    //------------------------------------
    float GetGoTime()
    {
        // Walk time slides in the same way: at 45 s of 90 it is 5 + (2 - 5) * 0.5 = 3.5 s.
        float k = (Time.time - startTime) / this.gameTime;
        return (this.goTimeMax + (this.goTimeMin - this.goTimeMax) * k);
    }
    //------------------------------------
    void SetTrigger(string trigger)
    {
        // Fires the trigger only when it changes, so the animators are not retriggered on every
        // frame.
        if (this.currTrigger != trigger)
        {
            this.currTrigger = trigger;
            foreach (Animator anim in this.persons)
            {
                anim.SetTrigger(trigger);
            }
        }
    }
    //------------------------------------
    override protected void Update_This()
    {
        if (started && !finished)
        {
            //count attack aliens
            int attackCount = 0;
            foreach (GameObject alien in aliens.Keys)
                if(aliens[alien] == AlianState.ATTACK)                
                    attackCount++;

            if (attackCount > 0)
            {
                if (this.lastDamageTime > 0)
                {
                    // Damage is attackers times the frame's elapsed time times attackDamage; for
                    // example, 2 attackers over a 0.02 s frame with attackDamage 10 cost 0.4 life.
                    float dt = attackCount * (Time.time - this.lastDamageTime) * this.attackDamage;
                    life = Mathf.Max(0, life - dt);
                    interFace.SetProgressCircle(Mathf.CeilToInt(life));
                    SetTrigger("alarm");
                    if (life <= 0)
                    {
                        finished = true;
                        GameFail();
                    }
                }
                else
                {
                    // Sounds once at the start of each attack, because lastDamageTime is -1 only
                    // on the first attacking frame.
                    playAudio(personsDamageSounds[rndPersonsDamageSound.GetRandom()]);
                }
                this.lastDamageTime = Time.time;                                    
            }
            else
            {
                SetTrigger("idle"); 
                // Resetting to -1 means the next attack starts with the damage sound again and
                // does not count the idle gap as damage time.
                this.lastDamageTime = -1;
            }

            // Spawns an alien whenever the time since the last spawn reaches the current delay.
            if (Time.time - this.lastAlienTime >= GetDelay())
            {
                StartAlian();
                this.lastAlienTime = Time.time;
            }

            float currTime = Time.time - startTime;            
            progress.SetCount(currTime);
            if (currTime >= this.gameTime)
            {
                finished = true;
                // The third argument is the total life lost, rounded up.
                GameWin(currStars(), "missed", Mathf.CeilToInt(this.maxPersonsLife - this.life));
                SetTrigger("idle");
                foreach(GameObject alien in this.aliens.Keys)
                    Destroy(alien);
            }
        }
    }
}
