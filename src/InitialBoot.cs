/*
 * Makes the fader fully transparent on Awake, then waits for the end of the first frame in Start
 * before loading the FrontEnd scene.
 */
using System.Collections.Generic;
using UnityEngine;

    public class InitialBoot : MonoBehaviour
    {
        [SerializeField] private GameObject _loadScreenRoot;
        [SerializeField] private MeshRenderer _faderMeshRenderer;

        private readonly Color _invisibleColor = new Color(0,0,0,0);
        
        void Awake()
        {
            _faderMeshRenderer.material.SetColor("_AlphaColor", _invisibleColor);
        }

        System.Collections.IEnumerator Start()
        {
            yield return new WaitForEndOfFrame();
            Application.LoadLevel("FrontEnd");
        }
    }
