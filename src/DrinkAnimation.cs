/*
 * Switches an object between two particle effects and marks the start and end of a machine stage
 * through static flags on DryEarthCtr. Its public methods also play sounds: one clip from the
 * DryEarthCtr object's AudioSource, others from this object's own source.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DrinkAnimation : MonoBehaviour
{
    Animator ani;
    [SerializeField]
    GameObject particles_shapi;
    [SerializeField]
    GameObject particle_machine;
    /// <summary>
    /// These limit the DryEarthCtr sound to one play per component from StartMachineAni and from
    /// OverMachineAni respectively.
    /// </summary>
    bool isOnceMachine = true;
    bool isOnceAni = true;
    AudioSource aud_shapi;
    AudioSource aud_dianyixia;
    AudioSource aud_Machine;
    void Awake()
    {
        ani = GetComponent<Animator>();
        particles_shapi.SetActive(false);
        particle_machine.SetActive(false);
    }
    public void OverMachineAni()
    {
        // Looked up lazily on first use; StartPlaySound_DianYiXia fills the same field, whichever
        // runs first.
        if (aud_dianyixia == null)
            aud_dianyixia = GameObject.FindObjectOfType<DryEarthCtr>().transform.GetComponent<AudioSource>();
        DryEarthCtr.isOver_machine = true;
        DryEarthCtr.isStart_machine = false;
        particles_shapi.SetActive(true);
        particle_machine.SetActive(false);
        if (isOnceAni)
        {
            aud_dianyixia.Play();
            isOnceAni = false;
        }
    }




    public void StartMachineAni()
    {
        // StartMachineAni and OverMachineAni each set the start and over flags to opposite values.
        DryEarthCtr.isStart_machine = true;
        Debug.Log("StartMachineAni" + DryEarthCtr.isStart_machine);
        DryEarthCtr.isOver_machine = false;
        particles_shapi.SetActive(false);
        particle_machine.SetActive(true);
        if (isOnceMachine)
        {
            StartPlaySound_DianYiXia();
            isOnceMachine = false;
        }
    }

    public void StartPlaySound_DianYiXia()
    {
        if (aud_dianyixia == null)
            aud_dianyixia = GameObject.FindObjectOfType<DryEarthCtr>().transform.GetComponent<AudioSource>();
        aud_dianyixia.Play();
    }
    public void StartForAni()
    {
        DryEarthCtr.isForAni = true;
        particles_shapi.SetActive(true);
        particle_machine.SetActive(false);
    }
    public void StartPlaySound_Drink()
    {
        if (aud_shapi == null)
            aud_shapi = GetComponent<AudioSource>();
        // aud_shapi and aud_Machine both come from GetComponent on this object, so they refer to
        // the same AudioSource, and the drink clip set here is what the machine methods play and
        // stop afterwards.
        aud_shapi.clip = SoundPreloadMgr.GetInstance().GetSoundPrefabs(SoundPreloadMgr.SoundType.Dryearth, SoundPreloadMgr.SoundName.Drink) as AudioClip;       
        aud_shapi.Play();
    }
    public void StartPlaySound_Machine()
    {
        if (aud_Machine == null)
            aud_Machine = GetComponent<AudioSource>();       
        aud_Machine.Play();
    }
    public void StopPlaySound_Machine()
    {
        if (aud_Machine == null)
            aud_Machine = GetComponent<AudioSource>();        
        aud_Machine.Stop();
    }
}
