/*
 * Declares what a custom transition supplies: a shader, a mesh and a texture to display, and a
 * coroutine that gets the running TransitionKit once the screen is covered.
 */
using UnityEngine;
using System.Collections;

namespace Prime31.TransitionKit
{
    /// <summary>
    /// this interface must be implemented by classes that are going to perform custom transitions.
    /// </summary>
    public interface TransitionKitDelegate
    {
        Shader shaderForTransition();
        Mesh meshForDisplay();
        Texture2D textureForDisplay();

        IEnumerator onScreenObscured( TransitionKit transitionKit );
    }
}
