using UnityEngine;

// Callback with no parameters

public delegate void Callback();

// Callback with templated parameters

public delegate void Callback<T>( T value );
