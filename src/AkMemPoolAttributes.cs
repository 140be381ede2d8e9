using UnityEngine;
using System;

/// <summary>
/// Memory pool attributes.
/// </summary>
public enum AkMemPoolAttributes
{
    ///No way to allocate memory (AkMalloc() not permitted, only static pools).
    AkNoAlloc = 0,
    /// Allocate with AkMalloc.
    AkMalloc = 1,
    /// Allocate with VirtualAlloc.
    AkVirtualAlloc = 2,
    /// Mask for the allocation mode.
    AkAllocMask = 3,

    /// Use fix size blocks management.
    AkFixedSizeBlocksMode = (1 << 3),
    /// Mask for the memory manager mode.
    AkBlockMgmtMask = AkFixedSizeBlocksMode
}
