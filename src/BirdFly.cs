/*
 * Slides three bird objects left along their local X axis with DOTween when the scene starts. Each
 * bird has its own target and duration, and each move repeats without end.
 */
using UnityEngine;
using DG.Tweening;

public class BirdFly : MonoBehaviour
{
    public GameObject bird1;
    public GameObject bird2;
    public GameObject bird3;
    void Start()
    {
        BirdMove();
    }

    void BirdMove()
    {

        bird1.transform.DOLocalMoveX(-30, 20).OnComplete(delegate { bird1.gameObject.SetActive(false); }).SetLoops(-1);
        bird2.transform.DOLocalMoveX(-25, 25).OnComplete(delegate { bird2.SetActive(false); }).SetLoops(-1);
        bird3.transform.DOLocalMoveX(-27, 36).OnComplete(delegate { bird3.SetActive(false); }).SetLoops(-1);
    }
    // Update is called once per frame
    void Update()
    {

    }
}
