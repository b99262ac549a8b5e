/*
 * Gets or sets the camera a component renders with.
 */
using UnityEngine;

public interface IUseCamera
{
	void SetCamera();

	void SetCamera(Camera c);

	Camera RenderCamera { get; set; }
}
