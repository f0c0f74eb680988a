// Stand-ins for third-party plug-ins; each folder holds one plug-in.
